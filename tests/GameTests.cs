using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Mirror;
using OrbitBackend;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static readonly Backend backend;
    readonly string prefs = Directory.CreateTempSubdirectory().FullName;
    Game game;

    public GameTests() => game = new Game(prefs, 0, 0);

    static GameTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{port}");
        backend = new Backend(port);
    }

    string Run(params string[] commands) => string.Concat(commands.Select(game.Run));

    // Registers the pilot on the device in front, with the backend's record if one is given, and enters the game.
    player Enter(string name, params int[] record)
    {
        if (record.Length > 0)
            backend.pilots[name] = record;
        Run($"type {name}", "submit", "wait 0.2");
        return Object.FindObjectsOfType<player>().Single(p => p.isLocalPlayer);
    }

    static GameObject Spawn<T>(Func<T, GameObject> prefab, Vector3 position) where T : Object
    {
        var go = Object.Instantiate(prefab(Object.FindObjectOfType<T>()), position, Quaternion.identity);
        NetworkServer.Spawn(go);
        return go;
    }

    static GameObject Asteroid(Vector3 position) => Spawn<pickupItemsSpawn>(s => s.asteroid, position);

    [Fact]
    public void EncryptorRoundTripsAndHidesTheStat()
    {
        var hidden = Encryptor.encrypt("1500");
        Assert.NotEqual("1500", hidden);
        Assert.Equal("1500", Encryptor.decrypt(hidden));
    }

    [Fact]
    public void RegistrationNeedsFiveLettersKeepsThePilotAndOpensTheGame()
    {
        Assert.Contains("submitButton (disabled)", Run("type abcd", "show"));
        Assert.Contains("playernameTxt: alpha1", Run("type alpha1", "submit", "wait 0.2", "show"));
        game = new Game(prefs, 0, 0);
        Assert.Contains("nameField: Welcome back, alpha1 (locked)", Run("show"));
    }

    [Fact]
    public void EnteringTheGameLoadsTheStatsIntoTheHud()
    {
        Enter("bravo", 1500, 40, 80, 7, 2);
        var screen = Run("show");
        foreach (var line in new[] { "balanceTxt: 1500", "tempBalanceTxt: 40", "healthTxt: 80 HP", "healthBar: 80%", "asteroidTxt: 7", "playerTxt: 2" })
            Assert.Contains(line, screen);
    }

    [Fact]
    public void JoystickMovesTheShipInTheDragsDirection()
    {
        var ship = Enter("charlie");
        ship.transform.position = Vector3.zero;
        Run("stick 50 -50", "wait 1");
        var moved = ship.transform.position;
        Assert.InRange(moved.x, 4.5f, 5.5f);
        Assert.Equal(-moved.x, moved.y, 3);
        Run("stick 5 0", "wait 1");
        Assert.Equal(moved.x, ship.transform.position.x, 3);
    }

    [Fact]
    public void CameraFollowsTheShipOfTheDeviceInFront()
    {
        Enter("camera1");
        Run("device 2");
        var ship = Enter("camera2");
        ship.transform.position = new Vector3(7, 3);
        Run("wait 0.1");
        Assert.Equal((Vector2)ship.transform.position, (Vector2)Object.FindObjectOfType<cameraFollow>().transform.position);
    }

    [Fact]
    public void TargetingPrefersTheNearestShipToAnAsteroidAndDropsWhatIsOutOfRange()
    {
        var me = Enter("delta");
        Run("device 2");
        var other = Enter("echoes");
        Run("device 1");
        me.transform.position = Vector3.zero;
        other.transform.position = new Vector3(5, 0);
        var rock = Asteroid(new Vector3(3, 0));
        var screen = Run("wait 0.1", "show");
        Assert.Contains("enemynameTxt: echoes", screen);
        Assert.DoesNotContain("rewardTxt", screen);
        other.transform.position = new Vector3(0, 15);
        screen = Run("wait 0.1", "show");
        Assert.Contains("rewardTxt: 50", screen);
        Assert.DoesNotContain("enemynameTxt", screen);
        rock.transform.position = new Vector3(-15, 0);
        screen = Run("wait 0.1", "show");
        Assert.DoesNotContain("rewardTxt", screen);
        Assert.DoesNotContain("enemynameTxt", screen);
    }

    [Fact]
    public void HoldingFireShootsAtTheIntervalUntilCease()
    {
        Enter("foxtrot");
        Run("fire", "wait 1");
        Assert.Equal(4, Object.FindObjectsOfType<bullet>().Length);
        Run("cease", "wait 1.1");
        Assert.Empty(Object.FindObjectsOfType<bullet>());
    }

    [Fact]
    public void DestroyingAnAsteroidCountsItAndAddsItsReward()
    {
        var ship = Enter("golfer");
        ship.transform.position = Vector3.zero;
        Asteroid(new Vector3(0, 3));
        var screen = Run("fire", "wait 4", "show");
        Assert.Contains("asteroidTxt: 1", screen);
        Assert.Contains("tempBalanceTxt: 50", screen);
        Assert.Empty(Object.FindObjectsOfType<pickupItem>());
    }

    [Fact]
    public void DestroyedShipRespawnsAndLosesTheBackendsShareToTheAttacker()
    {
        var hunter = Enter("hotel");
        Run("device 2");
        var prey = Enter("india", 0, 200, 10, 0, 0);
        hunter.transform.position = Vector3.zero;
        prey.transform.position = new Vector3(0, 4);
        var screen = Run("device 1", "fire", "device 2", "wait 0.2", "show");
        Assert.Equal("100", Encryptor.decrypt(prey.health));
        Assert.Equal("180", Encryptor.decrypt(prey.tempCrypto));
        Assert.Equal("20", Encryptor.decrypt(hunter.tempCrypto));
        Assert.Equal("1", Encryptor.decrypt(hunter.playersDestroyed));
        Assert.Contains("have got 10% of your temporal balance", screen);
    }

    [Fact]
    public void SavePointBanksTheTemporaryBalanceOrShowsThereIsNone()
    {
        var ship = Enter("juliet", 100, 30, 60, 0, 0);
        Spawn<savePointsSpawner>(s => s.savePointPrefab, ship.transform.position);
        var screen = Run("wait 0.1", "show");
        Assert.Contains("balanceTxt: 130", screen);
        Assert.Contains("tempBalanceTxt: 0", screen);
        Assert.Contains("healthTxt: 100 HP", screen);
        Assert.Contains("savePointPopup: Your temporary balance is saved", screen);
        Spawn<savePointsSpawner>(s => s.savePointPrefab, ship.transform.position);
        Assert.Contains("saveNoPointsPopup: You have no temporary balance to save", Run("wait 0.1", "show"));
    }

    [Fact]
    public void ShipLevelImageFollowsTheBalance()
    {
        var ship = Enter("kilogram", 2500, 0, 100, 0, 0);
        Assert.Equal(2, ship.playerShipLevel);
        Assert.Same(ship.shipLevelsImgs[2], ship.shipSprite.sprite);
    }

    [Fact]
    public void StatsReachTheBackendEverySecond()
    {
        var ship = Enter("limabean");
        ship.tempCrypto = Encryptor.encrypt("70");
        Run("wait 1");
        Assert.Equal(70, backend.pilots["limabean"][1]);
    }

    [Fact]
    public void PlayzonePutsAShipThatLeavesBackOnTheMap()
    {
        var ship = Enter("mikey");
        ship.transform.position = new Vector3(90, 0);
        Run("wait 0.1");
        Assert.InRange(Vector2.Distance(ship.transform.position, Vector2.zero), 0, 50);
    }

    [Fact]
    public void MenuReturnsToRegistration()
    {
        Enter("november");
        Assert.Contains("nameField: Welcome back, november (locked)", Run("menu", "wait 0.1", "show"));
        Assert.Empty(Object.FindObjectsOfType<player>());
    }

    [Fact]
    public void DevModeShowsTheDecryptedStats()
    {
        Enter("oscar", 5, 6, 70, 8, 9);
        Assert.Contains("_health 70, _asteroidsDestroyed 8, _playersDestroyed 9, _balance 5, _tempBalance 6", Run("dev", "show"));
    }

    [Fact]
    public void ServerKeepsTheAsteroidFieldFull()
    {
        game = new Game(prefs, 5, 0);
        Run("wait 2");
        var asteroids = Object.FindObjectsOfType<pickupItem>();
        Assert.Equal(5, asteroids.Length);
        NetworkServer.Destroy(asteroids[0].gameObject);
        Run("wait 2");
        Assert.Equal(5, Object.FindObjectsOfType<pickupItem>().Length);
    }
}
