// Stand-in for the game server's master data (not rebuilt): master.json as plain maps and lists, and the resource zips built from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ICSharpCode.SharpZipLib.Zip;

namespace GameServer
{
    public static class Master
    {
        /// <summary>A 1x1 PNG: the bytes of every banner and of every empty .png in a resource zip.</summary>
        public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        public static readonly Dictionary<string, object> Data = Load();
        /// <summary>Resource zips by "kind/file", built once so their MD5 stays what the plans announce.</summary>
        public static readonly Dictionary<string, byte[]> Zips = Items("resources").ToDictionary(r => r["kind"] + "/" + r["file"], BuildZip);

        public static List<object> List(string name) { return (List<object>)Data[name]; }

        public static IEnumerable<Dictionary<string, object>> Items(string name) { return List(name).Cast<Dictionary<string, object>>(); }

        public static Dictionary<string, object> Find(string name, long id) { return Items(name).FirstOrDefault(x => Convert.ToInt64(x["id"]) == id); }

        public static long Long(string name) { return Convert.ToInt64(Data[name]); }

        public static string Md5(byte[] bytes) { return Convert.ToHexStringLower(MD5.HashData(bytes)); }

        static Dictionary<string, object> Load()
        {
            using (var s = typeof(Master).Assembly.GetManifestResourceStream("master.json"))
            using (var doc = JsonDocument.Parse(s, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
            {
                var raw = (Dictionary<string, object>)Plain(doc.RootElement);
                var data = (Dictionary<string, object>)Resolve(raw, raw);
                // the client reads a banner's messages and actionValue as JSON text, and checks the image against hash
                foreach (Dictionary<string, object> b in (List<object>)data["banners"])
                {
                    b["messages"] = JsonSerializer.Serialize(b["messages"]);
                    b["actionValue"] = JsonSerializer.Serialize(b["actionValue"]);
                    b["hash"] = Md5(Png);
                }
                // each monster dated or fed (category Normal) gets monsterFiles as its own, and mealWord
                var resources = ((List<object>)data["resources"]).Cast<Dictionary<string, object>>().ToList();
                var mealWords = (Dictionary<string, object>)resources.First(r => (string)r["kind"] == "MealWord")["files"];
                foreach (var m in ((List<object>)data["monsters"]).Cast<Dictionary<string, object>>().Where(m => (string)m["category"] == "Normal"))
                {
                    var file = Convert.ToInt64(m["id"]).ToString("D10");
                    var files = (Dictionary<string, object>)resources.First(r => (string)r["kind"] == "Monster" && (string)r["file"] == file)["files"];
                    foreach (var f in (Dictionary<string, object>)data["monsterFiles"])
                        files[f.Key] = f.Value as string ?? JsonSerializer.Serialize(f.Value).Replace("\"{id}\"", m["id"].ToString()).Replace("{name}", (string)m["name"]);
                    mealWords[file + ".json"] = data["mealWord"];
                }
                return data;
            }
        }

        static object Plain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Plain).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>Replaces each {"$list": id} with a copy of that item of the list.</summary>
        static object Resolve(object o, Dictionary<string, object> root)
        {
            var d = o as Dictionary<string, object>;
            if (d != null && d.Count == 1 && d.Keys.First().StartsWith("$"))
            {
                var k = d.Keys.First();
                return Resolve(((List<object>)root[k.Substring(1)]).Cast<Dictionary<string, object>>().First(x => Equals(x["id"], d[k])), root);
            }
            if (d != null)
                return d.ToDictionary(kv => kv.Key, kv => Resolve(kv.Value, root));
            var l = o as List<object>;
            return l != null ? l.Select(x => Resolve(x, root)).ToList() : o;
        }

        /// <summary>
        /// The download the client unzips into Resources/{kind}: a folder {file}/ holding, for each listed file
        /// name.ext, name_cmp.ext, itself a zip sealed with the client's password that holds name.ext. A file given as JSON (not text) is written as JSON text.
        /// </summary>
        static byte[] BuildZip(Dictionary<string, object> resource)
        {
            var password = (string)Data["compressPassword"];
            return Zip(((Dictionary<string, object>)resource["files"]).Select(f =>
            {
                var content = f.Key.EndsWith(".png") && (string)f.Value == "" ? Png : Encoding.UTF8.GetBytes(f.Value as string ?? JsonSerializer.Serialize(f.Value));
                var name = resource["file"] + "/" + Path.GetFileNameWithoutExtension(f.Key) + "_cmp" + Path.GetExtension(f.Key);
                // the client opens the emote's archive without a password (MonsterResourceManager.ReadEmote)
                return (name, Zip(new[] { (f.Key, content) }, f.Key.StartsWith("emote") ? null : password));
            }), null);
        }

        static byte[] Zip(IEnumerable<(string name, byte[] data)> entries, string password)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipOutputStream(ms) { Password = password })
                foreach (var e in entries)
                {
                    zip.PutNextEntry(new ZipEntry(e.name));
                    zip.Write(e.data, 0, e.data.Length);
                }
            return ms.ToArray();
        }
    }
}
