/*
 * Unity property attribute that stores the name passed to its constructor.
 */
using UnityEngine;

public class ArrayElementTitleAttribute : PropertyAttribute {

    public string Varname;

    public ArrayElementTitleAttribute(string ElementTitleVar) {
        Varname = ElementTitleVar;
    }
}
