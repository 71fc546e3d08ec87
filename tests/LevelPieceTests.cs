/*
 * Enters levels through the menus and checks the pieces placed in them. In world 3 these are the
 * fog colour, the music, the map grab points, the plant sway, the camera's follow and the flung
 * coins. In world 1 they are the speed-change and elevator triggers acting on the cart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelPieceTests : GameTest
{
    /// <summary>
    /// The world is unlocked in the shop and each earlier level of it marked finished, so the
    /// level's button opens; played_intro skips the intro.
    /// </summary>
    static void Enter(int world, int level)
    {
        Run("wait 3");
        PlayerPrefs.SetInt("played_intro", 1);
        Shop.Worlds[world - 1].Locked = false;
        for (int i = 1; i < level; i++) PlayerPrefs.SetInt("level_" + world + "_" + i + "_finished", 1);
        Run("click PlayButton", "wait 2", "click WorldPanel#" + world, "wait 2", "click LevelButton#" + level, "wait 2");
        Assert.Equal("level_" + world + "_" + level, Host.SceneName);
    }

    static int Count(string name) => Host.Objects().Count(g => g.activeInHierarchy && g.name == name);

    [Fact]
    public void AFoggyLevelPlaysItsMusicSwaysItsPlantsMapsItsPointsFollowsTheCatAndFlingsCoins()
    {
        Enter(3, 1);
        Assert.Equal(Color.gray, Object.FindObjectOfType<SFFogSettings>().FogMaterials[0].GetColor("_Fog"));
        Assert.Equal("music_misty_caves", SFAudioHelper.GetInstance().MusicPlayer.Audio.clip.name);
        Assert.Equal(2, Count("MapGrabPoint(Clone)"));
        // Compared to three decimal places.
        Assert.Equal(25 / 1.73f, Object.FindObjectOfType<SFMapCamera>().GetComponent<Camera>().orthographicSize, 3);

        var plant = Find("Plant").transform;
        Run("click MapContinueButton", "tap GrabPoint");
        float sway = plant.localEulerAngles.z;
        Run("wait 1");
        Assert.NotEqual(sway, plant.localEulerAngles.z);
        // The camera must follow to the grabbed point's CamPoint, to one decimal place.
        Assert.Equal(Find("GrabPoint").transform.Find("CamPoint").position.x, Camera.main.transform.position.x, 1);

        Run("drag Player -4 -2", "wait 4");
        // The launch must fling some coin or gem, and four seconds later none may be left active.
        Assert.NotEqual(0, Count("Coin(Clone)") + Count("Gem(Clone)"));
        Run("wait 4");
        Assert.Equal(0, Count("Coin(Clone)") + Count("Gem(Clone)"));
    }

    [Fact]
    public void SpeedChangesBindAndFreeTheCatAndTheElevatorTakesTheCart()
    {
        Enter(1, 3);
        var cart = Object.FindObjectOfType<SFCart>();
        var player = Find("Player");
        Run("click MapContinueButton");
        // The cart is placed on each trigger, and a tenth of a second is given for physics to
        // register it.
        cart.transform.position = Find("SpeedChangeBind").transform.position;
        Run("wait 0.1");
        Assert.Equal(80, cart.AutoSpeed);
        Assert.Same(player.GetComponent<Rigidbody2D>(), cart.GetComponent<FixedJoint2D>().connectedBody);
        // The cat is bound at the cart's height − 1.3 + 2.3, that is 1.0 above the cart, to one
        // decimal place.
        Assert.Equal(cart.transform.position.y - 1.3f + 2.3f, player.transform.position.y, 1);

        cart.transform.position = Find("SpeedChangeFree").transform.position;
        Run("wait 0.1");
        Assert.Equal(30, cart.AutoSpeed);
        Assert.True(Logged("UNBOUND CAT"));
        Assert.Null(cart.GetComponent<FixedJoint2D>());

        cart.transform.position = Find("ElevatorBind").transform.position;
        Run("wait 0.1");
        var elevator = Find("Elevator");
        Assert.Same(elevator.GetComponent<Rigidbody2D>(), cart.GetComponent<FixedJoint2D>().connectedBody);
        Assert.NotNull(elevator.GetComponent<ConstantForce2D>());
        Run("wait 2.5");
        // The elevator's force must be removed within 2.5 seconds of binding.
        Assert.Null(elevator.GetComponent<ConstantForce2D>());
    }
}
