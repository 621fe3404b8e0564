/*
 * A plain stand-in for the login service and the table server that WarBet talks to, so that the
 * program can be tried without them. It signs in the accounts of accounts.json, hands out three
 * tables and, over a WebSocket at /, plays their rounds: once a second each table's countdown falls
 * from 15 to 0 while it is open, then one tick closed with countdown -1 (no timer shown), and the
 * next round's game count follows.
 */
using System.Net.WebSockets;
using System.Text.Json;
using System.Text.Json.Nodes;

var accounts = JsonSerializer.Deserialize<Dictionary<string, string>>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")));
var tables = new[] { "1", "2", "3" }.Select(id => new { id, name = "테이블 " + id }).ToArray();

var app = WebApplication.Create();
app.UseWebSockets();

app.MapPost("/evo/member.php", async (HttpRequest request) =>
{
    JsonNode body = await JsonNode.ParseAsync(request.Body);
    string id = body?["id"]?.ToString(), password = body?["passwd"]?.ToString();
    if (body?["act"]?.ToString() != "login" || id == null || !accounts.TryGetValue(id, out string known) || known != password)
        return Results.Json(new { res = "fail", resmsg = "아이디 또는 비밀번호가 맞지 않습니다." });
    return Results.Json(new
    {
        res = "ok", token = Guid.NewGuid().ToString("N"), usesite1 = "1", usesite2 = "0", istester = "0", roominfo = tables
    });
});

app.Map("/", async (HttpContext context) =>
{
    if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
    using WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
    var buffer = new byte[4096];
    WebSocketReceiveResult join = await socket.ReceiveAsync(buffer, default);
    if (join.MessageType != WebSocketMessageType.Text || JsonNode.Parse(buffer.AsSpan(0, join.Count))?["act"]?.ToString() != "join") return;

    // Completes when the client closes the socket or goes away.
    Task gone = Task.Run(async () => { while ((await socket.ReceiveAsync(buffer, default)).MessageType != WebSocketMessageType.Close) { } });
    for (int tick = 0; !gone.IsCompleted; tick++)
    {
        int countdown = 15 - tick % 17;
        foreach (var table in tables)
        {
            byte[] update = JsonSerializer.SerializeToUtf8Bytes(new
            {
                table.id, canbet = countdown < 0 ? "close" : "open", countdown, gamecount = tick / 17 + 1
            });
            await socket.SendAsync(update, WebSocketMessageType.Text, true, default);
        }
        await Task.WhenAny(gone, Task.Delay(1000));
    }
    if (socket.State == WebSocketState.CloseReceived) await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, default);
});

app.Run("http://127.0.0.1:9111");
