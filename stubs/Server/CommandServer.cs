// Stand-in for the command server and the weather service; reached through HTTP_PROXY, it matches the path whatever the host.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public class CommandServer
{
    private readonly ConcurrentDictionary<string, string> commands = new();
    public readonly ConcurrentQueue<string> inactiveDevices = new();
    // The local forecast, temperatures in °C.
    private string forecast = "{\"list\":[]}";

    public static void Main() => new CommandServer().Start("http://127.0.0.1:5080").WaitForShutdown();

    public WebApplication Start(string url)
    {
        WebApplication app = WebApplication.Create(new[] { "--Logging:LogLevel:Default=Warning" });
        app.MapGet("/getLatestCommand/{deviceID}/{appName}/", (string deviceID) =>
            commands.TryGetValue(deviceID, out string command) ? JsonSerializer.Serialize(new { command }) : "{}");
        app.MapGet("/clearLatestCommand/{deviceID}/{appName}/", (string deviceID) => commands.TryRemove(deviceID, out _));
        app.MapGet("/setInactive/{deviceID}/{appName}/", (string deviceID, string appName) =>
        {
            inactiveDevices.Enqueue(deviceID);
            Console.WriteLine("inactive: " + deviceID + " " + appName);
        });
        app.MapPost("/setLatestCommand/{deviceID}/", async (string deviceID, HttpRequest request) =>
            commands[deviceID] = await new StreamReader(request.Body).ReadToEndAsync());
        app.MapPost("/forecast", async (HttpRequest request) => forecast = await new StreamReader(request.Body).ReadToEndAsync());
        app.MapGet("/forecast", (string units) =>
        {
            JsonNode weather = JsonNode.Parse(forecast);
            foreach (JsonNode entry in weather["list"].AsArray())
            {
                if (units == "imperial")
                {
                    entry["main"]["temp"] = entry["main"]["temp"].GetValue<double>() * 9 / 5 + 32;
                }
            }
            return weather.ToJsonString();
        });
        app.Urls.Add(url);
        app.Start();
        return app;
    }
}
