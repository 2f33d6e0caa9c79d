// Stand-in backend: the data it keeps (users, tokens, profiles, settings, activity series, icons and
// images, categories, questions, feedback, push registrations, sync acknowledgements, subscription
// uploads, password-reset tickets), in memory and in one JSON file, plus the seed it makes on first start.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Backend;

class User
{
    public string UserId, Email, FirstName, LastName, Name, PreferedLanguage, PasswordSalt, PasswordHash;
    public List<string> ProfileIds = new();
    public DateTime Created;
}

class AccessToken { public string Value, UserId; public DateTime Expires; }

class Profile { public string ProfileId { get; set; } public string ProfileName { get; set; } }

// Field names and defaults are the client's ProfileSettings.GetDefaultProfileSettings.
class ProfileSettings
{
    public string ProfileId;
    public int NotifyBeforeEnd = 2;
    public bool EnableNotifyBeforeEnd = true, EnableNotifyHalfway = true, EnableNotifyStart = true, EnableReminderBeforeStart = true;
    public int ReminderBeforeStart = 5, VibrationStrength = 500;
    public bool AllowEarlyStart = false, AllowEarlyEnd = false, Vnext = true;
}

class Icon
{
    public string IconId, Name, ProfileId, Tags, Extension = ".png";
    public bool Public, Deleted;
}

class Category { public string CategoryName; public List<string> IconIds = new(); }

class Question
{
    public string QuestionId, ProfileId, Title;
    public DateTime StartTime, EndTime;
    public Answer Answer;
}

class Answer { public int Type; public DateTime AnswerTime, Received; public bool CreatedOnPhone; public string AnswerJson, Value; }

class Feedback { public string ActivityId, ProfileId; public int Type; public DateTime FeedbackTime, Received; public bool CreatedOnPhone; }

class PushRegistration { public string UserId, DeviceToken; public int PushDestination; public DateTime Updated; }

class SyncAck { public string ProfileId, SyncId, RetrievedData, DeviceType; public DateTime Received; }

class Subscription { public string Email, Service, Token, Comment; public DateTime Expiry, Received; }

class PasswordReset { public string Email, Ticket; public DateTime Created; }

class Data
{
    public List<User> Users = new();
    public List<AccessToken> AccessTokens = new();
    public Dictionary<string, string> RefreshTokens = new(); // refresh token -> UserId
    public List<Profile> Profiles = new();
    public Dictionary<string, ProfileSettings> Settings = new();
    public List<Series> Series = new();
    public List<Icon> Icons = new();
    public Dictionary<string, byte[]> Images = new();
    public List<Category> Categories = new();
    public List<Question> Questions = new();
    public List<Feedback> Feedback = new();
    public List<PushRegistration> PushRegistrations = new();
    public List<SyncAck> SyncAcks = new();
    public List<Subscription> Subscriptions = new();
    public List<PasswordReset> PasswordResets = new();
}

static class Store
{
    public static readonly object Lock = new();
    public static readonly JsonSerializerSettings Settings = new() { DateTimeZoneHandling = DateTimeZoneHandling.Utc };
    public static readonly string FilePath = Environment.GetEnvironmentVariable("GALSAREX_BACKEND_DATA")
        ?? Path.Combine(Path.GetTempPath(), "galsarex-backend", "data.json");
    public const int TokenSeconds = 86400;
    public static Data D = new();

    public static void Load()
    {
        if (File.Exists(FilePath))
            D = JsonConvert.DeserializeObject<Data>(File.ReadAllText(FilePath), Settings);
        if (D.Categories.Count == 0)
            Seed();
        Save();
        Console.WriteLine("Backend - data file " + FilePath + ": " + D.Users.Count + " users, " + D.Icons.Count + " icons");
    }

    // Callers hold Lock. Written to a temporary file first, so a crash never leaves half a file.
    public static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
        File.WriteAllText(FilePath + ".tmp", JsonConvert.SerializeObject(D, Settings));
        File.Move(FilePath + ".tmp", FilePath, true);
    }

    public static string Z(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

    public static string NewId() => Guid.NewGuid().ToString();

    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    public static User FindUser(string email) =>
        D.Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public static void SetPassword(User u, string password)
    {
        u.PasswordSalt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
        u.PasswordHash = Hash(password, u.PasswordSalt);
    }

    public static bool CheckPassword(User u, string password) => password != null && Hash(password, u.PasswordSalt) == u.PasswordHash;

    static string Hash(string password, string salt) =>
        Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));

    public static AccessToken IssueAccessToken(User u)
    {
        D.AccessTokens.RemoveAll(t => t.Expires < DateTime.UtcNow);
        var token = new AccessToken { Value = NewToken(), UserId = u.UserId, Expires = DateTime.UtcNow.AddSeconds(TokenSeconds) };
        D.AccessTokens.Add(token);
        return token;
    }

    public static User UserOfAccessToken(string value)
    {
        var token = D.AccessTokens.FirstOrDefault(t => t.Value == value && t.Expires > DateTime.UtcNow);
        return token == null ? null : D.Users.FirstOrDefault(u => u.UserId == token.UserId);
    }

    public static Profile AddProfile(User u, string name)
    {
        var profile = new Profile { ProfileId = NewId(), ProfileName = name };
        D.Profiles.Add(profile);
        D.Settings[profile.ProfileId] = new ProfileSettings { ProfileId = profile.ProfileId };
        u.ProfileIds.Add(profile.ProfileId);
        return profile;
    }

    public static object IconOut(Icon i, string baseUrl) => i == null ? null : new
    {
        i.IconId, i.Name, Url = baseUrl + "/files/icons/" + i.IconId, Profile = (string)null,
        i.ProfileId, i.Tags, i.Public, i.Extension, i.Deleted
    };

    // Changes whenever the categories or their icons change; the client compares it as raw text.
    public static string UpdateToken() => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join(";",
        D.Categories.Select(c => c.CategoryName + ":" + string.Join(",", c.IconIds.Where(id => D.Icons.Any(i => i.IconId == id && !i.Deleted)))))))).ToLowerInvariant()[..16];

    // Public icons: the ids the app maps in common/Core/IconPathManager.cs, by category.
    static readonly (string Category, string IconId, string Name)[] SeedIcons =
    {
        ("places", "93f7c4dd-c2ab-4977-9dbd-e74d45df8c17", "activity"),
        ("transportation", "170f2a30-177d-4b41-b94e-c45b6aa4624a", "afstedtil"),
        ("food_drinks_shopping", "7d7739a1-5e70-449d-84c8-0d9bcfd52b72", "aftensmad"),
        ("bathroom", "811d6d97-2681-4d36-a357-f9512b04d9ac", "bad"),
        ("freetime", "67f0c7aa-f412-4489-9fbb-a3b2734eb915", "ballet"),
        ("freetime", "56e5bcbe-59c5-4a5a-947f-a612797d8bfe", "basket"),
        ("people_family", "715514b2-ee7a-4ce1-ab89-80e912ce8848", "bedstefar"),
        ("people_family", "7ceca786-4184-4317-b52c-906e9fa22ad5", "bedstemor"),
        ("entertainment", "53fcdf19-745b-4681-abe2-ad9e39451242", "bordfodbold"),
        ("bathroom", "f8c6a622-8766-4290-b6a1-405fe241624c", "boerstetaender"),
        ("school_work", "02a21080-e3b1-4427-a478-3b6ff80b947e", "computer"),
        ("transportation", "c7a81e2d-6698-490c-91a4-0e13121f8a3e", "cykle"),
        ("school_work", "30cfaf8b-dcfc-4a11-9cd5-6bb3a9749ec5", "dansk"),
        ("school_work", "24227a01-2c59-4cca-9154-404cb62afa0d", "engelsk"),
        ("people_family", "f73e5295-9512-4e9a-bf4b-ac3b502c6b73", "familietid"),
        ("travel", "a70a34c8-888e-45ab-b05b-95274c9667fa", "ferie"),
        ("entertainment", "97a38e1e-15a9-4abb-bc76-6319065b4726", "film"),
        ("freetime", "0f6399f4-fcf8-40c2-9fad-9eb3b873ba58", "fodbold"),
        ("people_family", "d25c899b-c2ca-449c-89d6-ecd83f025a7c", "foraeldreskift"),
        ("places", "9b8b6f68-2c14-4d83-92a9-0ed237c6fa4d", "frisoer"),
        ("freetime", "4519f10c-5211-4614-b09b-3753f9ace7ee", "fritid"),
        ("food_drinks_shopping", "148ef0ca-dd25-484d-81e8-d555d598f414", "frokost"),
        ("household", "3cf451df-6a23-4ff9-a523-1ff3bfa84060", "gaaiseng"),
        ("animals", "9403c7ea-9ab6-4c6b-b1ea-368fa0ab8b3c", "gaaturmedhund"),
        ("food_drinks_shopping", "a3a4761d-9b8c-4aac-be3a-50b7bc3dfa9b", "handle"),
        ("animals", "bc09c1f5-e66c-4eb7-9e54-5cac9b30ca63", "hest"),
        ("celebrations", "3cb14023-bf7a-4278-8118-7b907856c518", "hygge"),
        ("school_work", "ddc40c31-3d29-414c-9c24-3a9be5a6c308", "idraet"),
        ("health_medicine", "e19eaf4e-5387-41e1-b6bc-e14c2dedfc56", "laege"),
        ("school_work", "98430e32-865b-4894-a437-78d6357d1ffd", "lavelektier"),
        ("freetime", "890aa02e-8be4-417b-8818-883acd189642", "lege"),
        ("animals", "78f98082-223a-4a2c-b468-9a3c5b849cd7", "legemedkat"),
        ("nature", "fa13604c-5610-453b-a3c4-1e61ddd38f99", "lejr"),
        ("school_work", "e82b39c9-4d4c-48f5-8e66-d40095bd772a", "matematik"),
        ("food_drinks_shopping", "1114fde5-b1e2-491e-a747-a2090bc38796", "mellemmaaltid"),
        ("food_drinks_shopping", "37427b3c-a35a-443a-83fb-97aae5c75c08", "morgenmad"),
        ("entertainment", "00e45fb5-4716-4a0c-845e-11b8220fb9e4", "musik"),
        ("school_work", "675f70d9-07ed-46d2-a345-381ef47a1cff", "pakkeskoletaske"),
        ("household", "416b2a31-2a9c-4252-9431-cdb598fcd99e", "redeseng"),
        ("household", "d42c60bc-f9ec-4623-997a-8ccab9a2f0e5", "ryddeop"),
        ("entertainment", "42597c79-e150-4e4f-9c67-54419abebdf3", "sang"),
        ("freetime", "4ebaa874-2585-4543-a63e-7d45cae1894c", "skak"),
        ("school_work", "50fca013-06c8-43ae-9c57-2ba7d170d70c", "skole"),
        ("transportation", "7425bb9a-a4f5-4539-9d90-08bbf4e77726", "skolebus"),
        ("celebrations", "edade8fb-6dac-4838-84d3-78675ad84116", "slik"),
        ("food_drinks_shopping", "ec71a87d-1c86-4503-bf00-18dadf89dfe8", "snack"),
        ("people_family", "e91d2379-03df-412f-bdf1-44316f030673", "snakke"),
        ("entertainment", "cba23c00-1474-485e-ba9d-0e70256c4b88", "spille_lege"),
        ("household", "2c428cdb-d1fe-4f5c-a244-fb99241e5195", "staaop"),
        ("household", "808e7c45-c596-4cab-9af2-a1249a0cc4ae", "staaop1"),
        ("freetime", "1eb1eb38-159d-4f69-9a36-4a2f2713fc82", "svoemning"),
        ("health_medicine", "7ec3160b-1946-47e7-95f4-eecdf40f8ac5", "tagepille"),
        ("clothes", "d7af0886-e553-4c1b-9a92-f92525252df5", "tagetoejpaa"),
        ("clothes", "f6e9e333-1b3a-483d-9a4d-8a1af5d7aeeb", "tagetoejpaa2"),
        ("health_medicine", "34d35fc6-1c93-4d8a-9dce-7a65f7e40be1", "tandlaege"),
        ("bathroom", "68ee13e9-593a-433c-9fd5-913a3ddd8aa3", "toilet"),
        ("clothes", "e21e398f-24eb-4ae2-a3ea-185ee7567ce3", "vaelgetoej"),
        ("freetime", "f0984c80-be4f-489c-852b-c78ad5506a26", "vollyball"),
    };

    // The category keys the client translates (IconCategory.cs); "flags" has no icon yet.
    static readonly string[] CategoryNames =
    {
        "animals", "bathroom", "celebrations", "clothes", "entertainment", "flags", "food_drinks_shopping", "freetime",
        "health_medicine", "household", "nature", "people_family", "places", "school_work", "transportation", "travel"
    };

    static void Seed()
    {
        foreach (var name in CategoryNames)
            D.Categories.Add(new Category { CategoryName = name, IconIds = SeedIcons.Where(s => s.Category == name).Select(s => s.IconId).ToList() });
        foreach (var s in SeedIcons.Where(s => !D.Icons.Any(i => i.IconId == s.IconId)))
        {
            D.Icons.Add(new Icon { IconId = s.IconId, Name = s.Name, Tags = s.Name, Public = true });
            D.Images[s.IconId] = Png(s.IconId);
        }
    }

    // A 64x64 PNG: a disc in a colour taken from the seed, on white.
    static byte[] Png(string seed, int size = 64)
    {
        byte[] colour = MD5.HashData(Encoding.UTF8.GetBytes(seed));
        byte[] raw = new byte[size * (size * 3 + 1)];
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                double dx = x - size / 2 + 0.5, dy = y - size / 2 + 0.5;
                bool inside = dx * dx + dy * dy < size * size / 5;
                for (int c = 0; c < 3; c++)
                    raw[y * (size * 3 + 1) + 1 + x * 3 + c] = inside ? (byte)(colour[c] / 2 + 40) : (byte)255;
            }
        var compressed = new MemoryStream();
        using (var z = new ZLibStream(compressed, CompressionLevel.Optimal))
            z.Write(raw);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", BigEndian(size).Concat(BigEndian(size)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk(png, "IDAT", compressed.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        s.Write(BigEndian(data.Length));
        s.Write(typed);
        s.Write(BigEndian((int)~crc));
    }

    static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
}
