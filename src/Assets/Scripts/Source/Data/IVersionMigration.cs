using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// Each migration names the version it reads and the version it produces.
/// </summary>
public interface IVersionMigration
{
    Version FromVersion { get; }
    Version ToVersion { get; }
    JObject Migrate(JObject jobj);
}
