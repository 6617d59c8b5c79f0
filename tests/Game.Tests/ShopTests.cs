/*
 * Tests the shop scene: a paid diamond pack updating the user on the device, on the label and on
 * the server; the back button returning to the scene that opened the shop; and paging by swipes
 * being held at both ends.
 */
using System.Net.Http;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests
{
    [Fact]
    public void APaidPackRaisesTheDiamondsOnTheDeviceAndOnTheServer()
    {
        using (GameServer server = Play.Server())
        {
            // Creates the user on the server first, so that a record exists for the purchase to
            // update.
            new HttpClient().PostAsync(server.Url + "/api/user", new StringContent("{\"action\": \"getOrCreate\"}")).Result.EnsureSuccessStatusCode();
            Play.Player("Touch", "{\"id\": \"1\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\", \"diamonds\": \"20\"}");
            SceneManager.LoadScene("Shop");
            Host.Run(1);

            // The purchase of this product is marked as paid before the pack is clicked.
            UnityPurchasing.MarkPaid("diamonds300");
            Device.Execute("click Shop/Holder/Pack3");
            Host.Run(0.5f);

            // 20 diamonds plus the 300 of the pack make 320, and the device, the label and the
            // server must all agree.
            Assert.Equal(320, UserManager.Instance.User.Diamonds);
            Assert.Equal("320", Device.FindPath("Shop/Diamonds").GetComponent<TMPro.TextMeshPro>().text);
            Assert.Equal(320, (int)Play.Stored(server, "user?user=1")["diamonds"]);
        }
    }

    [Fact]
    public void BackReturnsToTheSceneThatOpenedTheShop()
    {
        Play.Player("Touch", "{\"id\": \"1\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\"}");
        // An empty back scene shows that the shop itself tracks where it was opened from.
        Menu.BackScene = "";
        SceneManager.LoadScene("MainMenu");
        Host.Run(1);

        Device.Execute("click MainMenu/Shop");
        Host.Run(2);
        Assert.Equal("Shop", Application.loadedLevelName);
        Device.Execute("click Shop/Back");
        Host.Run(2);
        // The diamond label's OnDestroy finds no UserManager on the way out; that asks for no other scene.
        Assert.Equal("MainMenu", Application.loadedLevelName);
        // The shop leaves the back scene as it found it.
        Assert.Equal("", Menu.BackScene);
    }

    [Fact]
    public void SwipesStopAtTheFirstAndTheLastPage()
    {
        Play.Player("Touch", "{\"id\": \"1\", \"username\": \"Ann\", \"avatar\": \"1\", \"progress_state\": \"4\"}");
        SceneManager.LoadScene("Shop");
        Host.Run(1);
        Transform holder = Device.FindPath("Shop/Holder").transform;

        Device.Execute("swipe Shop/Holder/Pack3 right");
        Host.Run(1);
        // x 3.3 is the first page; a swipe right at this point must not move the holder past it.
        Assert.Equal(3.3f, holder.localPosition.x, 2);
        // At the first page the left arrow is dimmed to half alpha.
        Assert.Equal(0.5f, Device.FindPath("Shop/Left").GetComponent<SpriteRenderer>().color.a);

        for (int i = 0; i < 4; i++)
            Device.Execute("swipe Shop/Holder/Pack3 left");
        Host.Run(1);
        // Pages lie 3.3 apart, so from 3.3 three left swipes reach -6.6, the last page, and the
        // fourth is held there.
        Assert.Equal(-6.6f, holder.localPosition.x, 2);
        Assert.Equal(0.5f, Device.FindPath("Shop/Right").GetComponent<SpriteRenderer>().color.a);
    }
}
