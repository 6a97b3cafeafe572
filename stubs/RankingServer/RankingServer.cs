// Stand-in for the game's ranking web server: an HTTP listener on 127.0.0.1 at a port that the host
// chooses, the best score of each player kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public class RankingServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, (string name, int score)> best = new Dictionary<string, (string, int)>();

    public string Url { get; }

    public RankingServer(int port)
    {
        Url = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            byte[] reply = Encoding.UTF8.GetBytes(Answer(form));
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
    }

    // Count: the best Count as "name,score,id|"; name, FacebookID and score: keeps that ID's best
    // score and its name; FacebookID alone: that ID's best score.
    string Answer(NameValueCollection form)
    {
        lock (best)
        {
            if (form["Count"] != null)
            {
                string top = string.Concat(best.OrderByDescending(p => p.Value.score).Take(int.Parse(form["Count"]))
                    .Select(p => $"{p.Value.name},{p.Value.score},{p.Key}|"));
                return top.Length > 0 ? top : "none";
            }
            string id = form["FacebookID"];
            if (form["score"] != null)
            {
                int score = int.Parse(form["score"]);
                best[id] = (form["name"], best.TryGetValue(id, out var kept) ? Math.Max(kept.score, score) : score);
                return "saved";
            }
            return best.TryGetValue(id, out var entry) ? entry.score.ToString() : "none";
        }
    }

    public void Dispose() => listener.Close();
}
