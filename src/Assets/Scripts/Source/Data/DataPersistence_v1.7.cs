/*
 * String protectors: one returns input unchanged, and one XORs characters and Base64-encodes them.
 * Also a JSON migration from version 1.6 to 1.7.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class EmptyDataProtector : IDataProtector
{
    public string Protect(string input) => input;

    public string Unprotect(string input) => input;
}

public class SimpleDataProtector : IDataProtector
{
    public const int Key = 321;
    /// <summary>
    /// XORs each character code with Key, then encodes the result as UTF-8 and Base64; Unprotect
    /// undoes these steps in reverse order.
    /// </summary>
    public string Protect(string input)
    {
        var processedStr = Process(input, Key);

        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(processedStr));
    }

    public string Unprotect(string input)
    {
        try
        {
            byte[] base64Bytes = Convert.FromBase64String(input);
            string base64Decoded = System.Text.Encoding.UTF8.GetString(base64Bytes);

            // XOR with the same key is its own inverse, so Process serves both directions.
            return Process(base64Decoded, Key);
        }
        catch (Exception e)
        {
            // Malformed Base64 is logged and yields null rather than throwing.
            Debug.LogException(e);
            return null;
        }
    }

    private string Process(string input, int key)
    {
        var sb = new System.Text.StringBuilder();
        for (var i = 0; i < input.Length; i++)
        {
            var c = Convert.ToInt32(input[i]);
            c ^= key;
            sb.Append(Char.ConvertFromUtf32(c));
        }
        return sb.ToString();
    }
}

public class VersionMigration_1_6_to_1_7 : IVersionMigration
{
    public Version FromVersion => new Version(1, 6);
    public Version ToVersion => new Version(1, 7);

    /// <summary>
    /// Edits the given object in place and returns it; a JSON null Board is left as is, otherwise
    /// Board is moved under a new BoardSnapshot with Size 0 and Grades holding the old value.
    /// </summary>
    public JObject Migrate(JObject jobj)
    {
        var gameData = jobj["GameData"] as JObject;
        var board = gameData["Board"];
        var openLevel = gameData.Value<int>("TilesLevel");

        if (board.Type != JTokenType.Null)
        {
            var boardSnapshot = new JObject()
            {
                {"Size", 0},
                { "Grades", board }
            };

            gameData.Remove("Board");
            gameData.Add("BoardSnapshot", boardSnapshot);
        }

        return jobj;
    }
}
