// Stands in for the game's score/level server: an HttpListener on 127.0.0.1 keeping what it is sent in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace GameServerStandIn
{
    // The shapes the game parses with JsonUtility (src/*Result.cs, LevelDetailItem, TotalLevelDetailItem,
    // LocalServerMap): public fields, names exactly as there.
    public class Map { public int id; public int localId; public string name; public string author; public string tile_items; }
    public class Level { public int id; public int localId; public string name; public string author; public int like_count; public List<int> mapIds = new List<int>(); public int index; }
    public class Score { public int id; public string name; public int score; public int weapon_id; public int level; public string sign; }
    public class LocalServerMap { public int localId; public int id; }

    /// <summary>
    /// The calls the game makes, relative to GAME_SERVER_URL: POST addchess, GET levellist?page=,
    /// GET maplist?id=&amp;page=, POST addmap, POST addlevel.
    /// </summary>
    public static class GameServer
    {
        public const int PageSize = 5;
        public static readonly List<Score> scores = new List<Score>();
        public static readonly List<Level> levels = new List<Level>();
        public static readonly List<Map> maps = new List<Map>();
        /// <summary>Where the line printed per request goes.</summary>
        public static Action<string> log = Console.WriteLine;
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>Starts listening at prefix (e.g. http://127.0.0.1:8080/) and answers on a background thread.</summary>
        public static HttpListener Start(string prefix)
        {
            if (!prefix.EndsWith("/")) prefix += "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var thread = new System.Threading.Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch (Exception) { break; }
                    try { Answer(ctx); }
                    catch (Exception e) { log("error: " + e.Message); try { ctx.Response.Abort(); } catch { } }
                }
            }) { IsBackground = true };
            thread.Start();
            return listener;
        }

        /// <summary>Forgets everything it was sent.</summary>
        public static void Clear()
        {
            lock (levels) { scores.Clear(); levels.Clear(); maps.Clear(); }
        }

        static void Answer(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string call = req.Url.AbsolutePath.TrimEnd('/');
            call = call.Substring(call.LastIndexOf('/') + 1);
            var query = HttpUtility.ParseQueryString(req.Url.Query);
            var form = req.HttpMethod == "POST"
                ? HttpUtility.ParseQueryString(new System.IO.StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd())
                : new System.Collections.Specialized.NameValueCollection();
            object reply;
            lock (levels) reply = Handle(req.HttpMethod, call, query, form);
            var res = ctx.Response;
            if (reply == null)
            {
                log(req.HttpMethod + " " + call + ": not found");
                res.StatusCode = 404;
                reply = new { code = 404 };
            }
            var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, reply.GetType(), json));
            res.ContentType = "application/json; charset=utf-8";
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }

        static int Int(string s) => int.TryParse(s, out int v) ? v : 0;

        static List<T> Page<T>(IEnumerable<T> all, int page) => all.Skip((Math.Max(page, 1) - 1) * PageSize).Take(PageSize).ToList();

        static object Handle(string method, string call, System.Collections.Specialized.NameValueCollection query, System.Collections.Specialized.NameValueCollection form)
        {
            switch (method + " " + call)
            {
                case "POST addchess":
                {
                    var s = new Score { id = scores.Count + 1, name = form["name"] ?? "", score = Int(form["score"]), weapon_id = Int(form["weapon_id"]), level = Int(form["level"]), sign = form["sign"] ?? "" };
                    scores.Add(s);
                    log($"addchess: #{s.id} name={s.name} score={s.score} weapon_id={s.weapon_id} level={s.level}");
                    return new { code = 0, msg = "success", id = s.id };
                }
                case "GET levellist":
                {
                    int page = Int(query["page"]);
                    var data = Page(levels.AsEnumerable().Reverse(), page);
                    log($"levellist: page {page}, {data.Count} of {levels.Count} levels");
                    return new { code = 0, data, count = levels.Count, total_page = Math.Max(1, (levels.Count + PageSize - 1) / PageSize) };
                }
                case "GET maplist":
                {
                    // id names a stored level: its maps in its order; otherwise every map, newest first.
                    int id = Int(query["id"]), page = Int(query["page"]);
                    var level = levels.Find(l => l.id == id);
                    var all = level != null ? level.mapIds.Select(m => maps.Find(x => x.id == m)).Where(m => m != null) : maps.AsEnumerable().Reverse();
                    var data = Page(all, page);
                    log($"maplist: id {id} page {page}, {data.Count} maps");
                    return new { code = 0, data };
                }
                case "POST addmap":
                {
                    var m = new Map { id = maps.Count + 1, localId = Int(form["localId"]), name = form["name"] ?? "", author = form["author"] ?? "", tile_items = form["tile_items"] ?? "" };
                    maps.Add(m);
                    log($"addmap: id {m.id} (local {m.localId}) name={m.name}");
                    return new { code = 0, m.id };
                }
                case "POST addlevel":
                {
                    var l = new Level { id = levels.Count + 1, localId = Int(form["localId"]), name = form["name"] ?? "", author = form["author"] ?? "" };
                    foreach (var p in (form["mapIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)) l.mapIds.Add(Int(p));
                    levels.Add(l);
                    log($"addlevel: id {l.id} (local {l.localId}) name={l.name} maps [{string.Join(",", l.mapIds)}]");
                    return new { code = 0, l.id, idMaps = new List<LocalServerMap> { new LocalServerMap { localId = l.localId, id = l.id } } };
                }
            }
            return null;
        }
    }
}
