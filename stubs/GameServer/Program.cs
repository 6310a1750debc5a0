// Stand-in for the game's web server: answers the game's requests under /quiz/ from data.json
// (or --data FILE) and keeps the scores sent to it in memory.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public record Score(string name, string device_id, int score, int lives, int missions, DateTime date);

    public static class Server
    {
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAADElEQVR4nGNgoBwAAABEAAHX40j9AAAAAElFTkSuQmCC");

        public static void Main(string[] args) => Create(args).Run();

        /// <summary>Builds the server; the arguments are ASP.NET's (--urls) and --data FILE.</summary>
        public static WebApplication Create(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            string file = app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            JsonNode data = JsonNode.Parse(File.ReadAllText(file));
            List<Score> scores = new List<Score>();

            app.MapGet("/quiz/data.php", (HttpRequest request) =>
            {
                IQueryCollection q = request.Query;
                string type = q["type"];
                switch (type)
                {
                    case "bg": case "version": case "google_ads":
                        return data[type].ToString();
                    case "active_ads": case "active_ads_links":
                        return string.Join("*", data[type].AsArray().Select(a => a.ToString()));
                    case "questions":
                        return string.Join("@@@", data["questions"].AsArray().Select(a => a.ToJsonString(json)));
                    case "score":
                        if (!int.TryParse(q["score"], out int score) || !TokenMatches(q["token"], score)) return "error";
                        lock (scores) scores.Add(new Score(q["name"], q["device_id"], score,
                            int.TryParse(q["lives"], out int lives) ? lives : 0, int.TryParse(q["missions"], out int missions) ? missions : 0, DateTime.Today));
                        return "ok";
                    case "highscores_all":
                        return Best(scores, s => true, s => s.score);
                    case "highscores_day":
                        return Best(scores, s => s.date == DateTime.Today, s => s.score);
                    case "highscores_missions":
                        return Best(scores, s => true, s => s.missions);
                    default:
                        return "";
                }
            });
            app.MapGet("/quiz/bg/{file}", (string file) => Results.Bytes(blankPng, "image/png"));
            app.MapGet("/quiz/ads/{file}", (string file) => Results.Bytes(blankPng, "image/png"));
            return app;
        }

        /// <summary>The token is three digits, then score × 51 + 1871235.</summary>
        static bool TokenMatches(string token, int score) =>
            token != null && token.Length > 3 && token.Substring(3) == (score * 51L + 1871235).ToString();

        /// <summary>Each device's best as name*value#, best first, at most 50.</summary>
        static string Best(List<Score> scores, Func<Score, bool> filter, Func<Score, int> value)
        {
            lock (scores)
                return string.Concat(scores.Where(filter).GroupBy(s => s.device_id)
                    .Select(g => g.OrderByDescending(value).First())
                    .OrderByDescending(value).Take(50)
                    .Select(s => s.name + "*" + value(s) + "#"));
        }
    }
}
