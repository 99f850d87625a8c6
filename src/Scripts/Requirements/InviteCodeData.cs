/*
 * Immutable record deserialized from the invite response; the "secret" and "Counter" JSON fields
 * map to Code and Count.
 */
using Newtonsoft.Json;

public class InviteCodeData
{
    [JsonProperty("secret")]
    public string Code { get; }
    
    [JsonProperty("Counter")]
    public int Count { get; }

    public InviteCodeData(string code, int count)
    {
        Code = code;
        Count = count;
    }
}
