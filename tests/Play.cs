// Test helper: starts the game as the host does, with the server stand-in on a free local port,
// and drives it with the host's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    public readonly List<string> Lines = new List<string>();
    public readonly string Url;
    readonly string dataFile = Path.GetTempFileName();
    WebApplication server;

    /// <summary>Loads the Loading scene; the server answers from data.json as <paramref name="data"/> changes it.</summary>
    public Play(Action<JsonNode> data = null, bool serverUp = true, int seed = 1)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/quiz/";
        listener.Stop();
        JsonNode json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
        data?.Invoke(json);
        File.WriteAllText(dataFile, json.ToJsonString());
        if (serverUp) StartServer();
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        Engine.Print = Lines.Add;
        Scenes.Register(Url);
        Engine.LoadScene("Loading");
    }

    public void StartServer()
    {
        server = Server.Create(new[] { "--urls", Url.Replace("/quiz/", ""), "--data", dataFile });
        server.Start();
    }

    public void Dispose()
    {
        server?.StopAsync().Wait();
        File.Delete(dataFile);
        Assert.Empty(Engine.Errors);
    }

    public void Do(params string[] commands)
    {
        foreach (string command in commands) Commands.Run(command);
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds of game time.</summary>
    public static void Until(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds / Engine.deltaTime && !condition(); i++) Engine.Frame();
        Assert.True(condition());
    }

    public string Fetch(string query) => new HttpClient().GetStringAsync(Url + "data.php?" + query).Result;

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    public static string Text(string name) => Get<Text>(name).text;
    public static bool Shown(string name) => GameObject.Find(name) != null;
    public static PlayerManager Player => PlayerManager.instance;
    public static GameManager Game => GameManager.instance;
    public static float CameraY => Camera.main.transform.position.y;
    public int Count(string line) => Lines.Count(l => l == line);

    /// <summary>Opens the Menu with a player name and the given number of games played.</summary>
    public void ToMenu(string name = "Ali", int games = 2)
    {
        if (name != null) PlayerPrefs.SetString("name", name);
        PlayerPrefs.SetInt("games", games);
        Until(() => Engine.scene == "Menu", 2);
    }

    /// <summary>Opens the Game past the help pages, and starts it with a tap.</summary>
    public void ToGame(bool tap = true)
    {
        ToMenu();
        Do("click btn_play");
        Until(() => Engine.scene == "Game", 1);
        if (tap) Do("tap");
    }

    public static void Place(float x, float y)
    {
        Player.transform.position = new Vector2(x, y);
        Player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    /// <summary>Moves the player up in small steps, so that the camera follows as in play, clear of enemies.</summary>
    public static void Climb(float y)
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        float lane = new[] { -2.5f, -1.5f, -0.5f, 0.5f, 1.5f, 2.5f }.First(x => enemies.All(e => Mathf.Abs(e.transform.position.x - x) > 0.8f));
        for (float at = Player.transform.position.y; at < y; at += 0.5f)
        {
            Place(lane, at);
            Engine.Run(0.06f);
        }
    }

    /// <summary>Puts the player on the question land, waits for the answers and catches the right or a wrong one.</summary>
    public static void Answer(bool right)
    {
        Place(0, LevelManager.instance.question_land_y + 1);
        Until(() => Game.answers_showing, 8);
        GameObject answer = GameObject.Find(right ? "right" : "wrong");
        Until(() =>
        {
            Player.transform.position = new Vector2(answer.transform.position.x, Player.transform.position.y);
            return Game.question_answered;
        }, 20);
    }

    /// <summary>A copy of one of LevelManager's templates, as the level makes them.</summary>
    public static GameObject Copy(GameObject template, float x, float y)
    {
        GameObject copy = UnityEngine.Object.Instantiate(template, template.transform.parent);
        copy.transform.position = new Vector2(x, y);
        return copy;
    }

    /// <summary>Puts a copy of a template and the player at the same place near the land, for one frame.</summary>
    public static GameObject Touch(GameObject template)
    {
        GameObject copy = Copy(template, 0, -3.5f);
        Place(0, -3.5f);
        Engine.Frame();
        return copy;
    }

    /// <summary>Drops the player below the camera's view.</summary>
    public static void Fall()
    {
        Place(0, CameraY - 8);
        Engine.Frame();
    }
}
