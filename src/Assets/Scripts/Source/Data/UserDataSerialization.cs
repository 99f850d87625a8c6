using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class UserDataJsonFileSerializer : UserDataSerializer
{
    /// <summary>
    /// A relative path, resolved against the process working directory.
    /// </summary>
    private readonly string _path = "_userdata.json";

    public UserDataJsonFileSerializer(IDataProtector protector = null)
        : base(protector ?? new EmptyDataProtector())
    {
    }

    protected override string LoadJsonString()
    {
        string result = null;
        if (File.Exists(_path))
        {
            result = File.ReadAllText(_path);
        }
        return result;
    }

    protected override void SaveJsonString(string jsonString)
    {
        File.WriteAllText(_path, jsonString);
    }
}

public class UserDataJsonPrefsSerializer : UserDataSerializer
{
    private const string UserDataKey = "UserData";

    public UserDataJsonPrefsSerializer(IDataProtector protector = null)
        : base(protector ?? new EmptyDataProtector())
    {
    }

    protected override string LoadJsonString()
    {
        // Gives an empty string when the key is missing, which Deserialize treats as no data.
        return PlayerPrefs.GetString(UserDataKey);
    }

    protected override void SaveJsonString(string jsonString)
    {
        PlayerPrefs.SetString(UserDataKey, jsonString);
        PlayerPrefs.Save();
    }
}

public class UserDataMigration
{
    private List<IVersionMigration> _migrations = new List<IVersionMigration>();

    public UserDataMigration()
    {
        _migrations.Add(new VersionMigration_1_6_to_1_7());

        // The order is for the log only; Migrate picks its next step by FromVersion itself.
        _migrations.Sort((m1, m2) => m1.FromVersion > m2.FromVersion ? 1 : -1);

        Debug.Log("Found Version Migration Handlers: ");
        foreach (var migration in _migrations)
        {
            Debug.LogFormat(" - [{0}] -> [{1}]", migration.FromVersion, migration.ToVersion);
        }
    }

    public JObject Migrate(JObject jobj, Version version)
    {
        // Version 0.0 means the data carried no version at all, so it is left untouched.
        if (version == new Version())
        {
            Debug.LogFormat("Skip Migration [{0}] -> [{1}]", version, UnityUtils.GetAppVersion());
            return jobj;
        }

        Debug.LogFormat("Try Migration [{0}] -> [{1}]", version, UnityUtils.GetAppVersion());

        // Applies the lowest migration whose FromVersion is at or above the current version, then
        // advances to its ToVersion. Data at 1.6 runs 1.6 to 1.7 and then stops, since no
        // FromVersion is at or above 1.7. Each ToVersion must exceed its FromVersion, or the loop
        // never ends.
        while (true)
        {
            var migration = _migrations
                .Where(m => m.FromVersion >= version)
                .OrderBy(m => m.FromVersion)
                .FirstOrDefault();

            if (migration == null)
                break;

            Debug.LogFormat("- migrate [{0}]->[{1}]", migration.FromVersion, migration.ToVersion);
            jobj = migration.Migrate(jobj);

            version = migration.ToVersion;
        }

        return jobj;
    }
}

public abstract class UserDataSerializer : IUserDataSerializer
{
    private readonly JsonSerializerSettings _settings;
    private readonly UserDataMigration _dataMigration;

    protected abstract string LoadJsonString();
    protected abstract void SaveJsonString(string jsonString);

    protected IDataProtector Protector { get; }

    protected UserDataSerializer(IDataProtector protector)
    {
        Protector = protector;

        _dataMigration = new UserDataMigration();

        _settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        _settings.Error += delegate (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
        {
            Debug.LogException(args.ErrorContext.Error);
        };
    }

    public virtual UserData Deserialize()
    {
        UserData result = null;

        string json = LoadJsonString();
        string processedJson = Protector.Unprotect(json);

        // Missing or empty stored data gives null, so callers must create new user data.
        if (string.IsNullOrEmpty(json))
            return null;

        JObject jobj = null;

        try
        {
            jobj = JObject.Parse(processedJson);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }

        var version = GetDataVersion(jobj);

        Debug.Log("Data Version: " + version);

        // Migrations run only when the app is newer than the data. Data from the same or a newer
        // app loads as is.
        if (UnityUtils.GetAppVersion() > version)
        {
            jobj = _dataMigration.Migrate(jobj, version);
        }

        try
        {
            result = jobj.ToObject<UserData>();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            result = null;
        }

        return result;
    }

    public virtual void Serialize(UserData userData)
    {
        string json = JsonConvert.SerializeObject(userData, _settings);
        string processedJson = Protector.Protect(json);

        SaveJsonString(processedJson);
    }

    private Version GetDataVersion(JObject jobj)
    {
        var appVersion = jobj.Value<string>("AppDataVersion");

        // Falls back to the legacy PlayerPrefs key and deletes it, so that fallback is read at
        // most once.
        if (string.IsNullOrEmpty(appVersion) && PlayerPrefs.HasKey("UserDataVersion"))
        {
            appVersion = PlayerPrefs.GetString("UserDataVersion");
            PlayerPrefs.DeleteKey("UserDataVersion");
        }

        // No version anywhere gives 0.0, which Migrate skips.
        return !string.IsNullOrEmpty(appVersion) ? Version.Parse(appVersion) : new Version();
    }
}
