// Stand-in for the game's web backend, which is not part of this project: login.php, callplayerinfo.php,
// updateplayerstats.php and settingpercentageloss.php, with each pilot's record kept in memory. The game
// reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so it answers by path alone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace OrbitBackend
{
    public class Backend
    {
        public const int lossPercentage = 10;
        static readonly string[] stats = { "balance", "temp_balance", "shiphealth", "total_asteroids_destroyed", "total_enemy_destroyed" };

        // Each pilot's balance, temp_balance, shiphealth, total_asteroids_destroyed and total_enemy_destroyed.
        public readonly Dictionary<string, int[]> pilots = new();
        readonly HttpListener listener = new();

        public Backend(int port)
        {
            listener.Prefixes.Add($"http://*:{port}/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (true)
            {
                var context = listener.GetContext();
                var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                var name = form["name"] ?? "";
                var reply = "";
                switch (Path.GetFileName(context.Request.Url.AbsolutePath))
                {
                    case "login.php":
                        pilots.TryAdd(name, new[] { 0, 0, 100, 0, 0 });
                        reply = "0";
                        break;
                    case "callplayerinfo.php":
                        if (pilots.TryGetValue(name, out var record))
                            reply = $"<td>{name}<td>{string.Join("<td>", record)}";
                        break;
                    case "updateplayerstats.php":
                        pilots[name] = Array.ConvertAll(stats, s => int.Parse(form[s]));
                        reply = "0";
                        break;
                    case "settingpercentageloss.php":
                        reply = lossPercentage.ToString();
                        break;
                }
                var body = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            new Backend(port);
            Console.WriteLine($"Orbit MMO backend stand-in listening on port {port}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
