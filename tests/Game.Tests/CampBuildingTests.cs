using System.Linq;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class CampBuildingTests
{
    [Fact]
    public void AGoldMineChosenOnTheBuildScreenIsPlacedBuiltAndSpedUpThroughTheServer()
    {
        using (GameServer server = Play.Server())
        {
            // 500 gold is also the seeded maximum, and it is enough for the gold mine without an
            // exchange.
            EnterCamp(server, 500);
            PlaceGhost("GoldMine");
            // Placed on cell 27,6 of a platform: its 150 oil is paid.
            JToken mine = Camp(server).Single(o => (string)o["type"] == "GoldMine");
            Assert.Equal(new[] { 27, 6 }, new[] { (int)mine["x"], (int)mine["y"] });
            Assert.Equal("Building", (string)mine["state"]);
            // The seed gives 300 oil, so paying the 150 price leaves 150.
            Assert.Equal(150, (int)Play.Stored(server, "user?user=3")["oil"]);

            // Clicking the placed mine selects it, which opens the upgrading menu with the
            // speed-up button.
            Device.Execute("click GoldMine(Clone)");
            Host.Run(1f);
            Device.Execute("click Main Camera/Interface/MenuBottom/UpgradingMenu/ButtonSpeedup");
            Host.Run(0.5f);
            // The confirm asks for 1 diamond, which the checks below see as 20 seeded diamonds
            // falling to 19.
            Assert.Equal("x 1", GameObject.Find("Main Camera/Interface/PopupManager/Confirm(Clone)/ConfirmSpeedup(Clone)/Amount").GetComponent<TMPro.TextMeshPro>().text);
            Device.Execute("click Main Camera/Interface/PopupManager/Confirm(Clone)/ButtonOk");
            // The next refresh of the camp reports it done.
            Host.Run(11f);

            // The camp is read from the server again, so the mine's state reflects the refresh
            // after the speed-up.
            mine = Camp(server).Single(o => (string)o["type"] == "GoldMine");
            Assert.Equal("Mining", (string)mine["state"]);
            Assert.Equal(1, (int)mine["level"]);
            Assert.Equal(19, (int)Play.Stored(server, "user?user=3")["diamonds"]);
            Assert.Equal(19, UserManager.Instance.User.Diamonds);
            // The client's own building data must show the same level as the server's record.
            Assert.Equal(1, CampManager.Instance.GetBuildingsWithType(BuildingItem.types.GoldMine)[0].Data.Level);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void BuildingWithTooLittleGoldOffersTheExchangeWhoseDiamondsBuyTheMissingGoldAndBuild()
    {
        using (GameServer server = Play.Server())
        {
            // With 100 gold against a price of 150, an exchange is offered for the missing 50
            // gold.
            EnterCamp(server, 100);
            // An oil well costs 150 gold: the 50 missing cost 5 diamonds, then it is built.
            PlaceGhost("OilWell");
            Assert.Equal("50", GameObject.Find("Main Camera/Interface/PopupManager/Confirm(Clone)/ConfirmExchange(Clone)/Amount").GetComponent<TMPro.TextMeshPro>().text);
            // Before OK is pressed, nothing has been built on the server.
            Assert.Empty(Camp(server).Where(o => (string)o["type"] == "OilWell"));
            Device.Execute("click Main Camera/Interface/PopupManager/Confirm(Clone)/ButtonOk");
            Host.Run(1f);

            Assert.Equal("Building", (string)Camp(server).Single(o => (string)o["type"] == "OilWell")["state"]);
            JObject user = Play.Stored(server, "user?user=3");
            // Gold ends at 0 (100 own plus 50 bought minus the 150 price), and diamonds at 15 (20
            // minus 5).
            Assert.Equal(0, (int)user["gold"]);
            Assert.Equal(15, (int)user["diamonds"]);
            Assert.Equal(0, UserManager.Instance.User.Gold);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void ABuildThatFailsOnTheServerGivesThePriceBackAndDropsTheBuilding()
    {
        using (GameServer server = Play.Server())
        {
            EnterCamp(server, 500);
            // The server is gone when the oil well is confirmed: its build request fails.
            PlaceGhost("OilWell", server.Dispose);
            Host.Run(1f);

            // The price is refunded to 500 and the building is dropped. The single worker that the
            // build took is released again.
            Assert.Equal(500, UserManager.Instance.User.Gold);
            Assert.Empty(CampManager.Instance.GetBuildingsWithType(BuildingItem.types.OilWell));
            Assert.Equal(0, CampManager.Instance.AmountOfBusyWorkers());
        }
    }

    [Fact]
    public void TheInfoOfAHangarBuiltInTheCampShowsItsEmptyQueue()
    {
        using (GameServer server = Play.Server())
        {
            // The seed holds a gold mine and an oil well, and the device user has one worker, so
            // the hangar is the only building under construction.
            Play.Camp(server, "{\"players\": [{\"id\": 3, \"username\": \"Ann\", \"progress_state\": 4, \"multiplayer_progress_state\": 13, \"oil\": 500, \"max_oil\": 500, " +
                "\"diamonds\": 20, \"objects\": [{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12, \"level\": 2}, {\"type\": \"GoldMine\", \"x\": 3, \"y\": 9}, " +
                "{\"type\": \"OilWell\", \"x\": 8, \"y\": 9}]}]}",
                "{\"id\": \"3\", \"username\": \"Ann\", \"progress_state\": \"4\", \"oil\": \"500\", \"max_oil\": \"500\", \"diamonds\": \"20\", \"amountOfWorkers\": \"1\"}");
            // The hangar of the build screen's defences goes to cell 27,6, is built and sped up.
            Device.Execute("click Main Camera/Interface/MenuBottom/DefaultMenu/ButtonBuild");
            Host.Run(0.5f);
            Device.Execute("click MultiplayerBuildController/PreMenuHolder/ButtonDefense");
            Host.Run(0.5f);
            Device.Execute("click MultiplayerBuildController/DefenseHolder/Hangar");
            Device.Execute("click MultiplayerBuildController/ShopInfoHolder/ButtonBuild");
            Host.Run(1f);
            // This is the same drag that PlaceGhost uses to put the ghost on cell 27,6.
            Device.Execute("mousedrag Selecter -30 -121");
            Host.Run(0.5f);
            Device.Execute("click Main Camera/Interface/ButtonConfirm");
            Host.Run(0.5f);
            Device.Execute("click Hangar(Clone)");
            Host.Run(1f);
            Device.Execute("click Main Camera/Interface/MenuBottom/UpgradingMenu/ButtonSpeedup");
            Host.Run(0.5f);
            Device.Execute("click Main Camera/Interface/PopupManager/Confirm(Clone)/ButtonOk");
            // As in the gold mine test, eleven seconds reach the refresh that reports the sped-up
            // hangar as done.
            Host.Run(11f);

            Device.Execute("click Hangar(Clone)");
            Host.Run(1f);
            Device.Execute("click Main Camera/Interface/MenuBottom/ObjectMenu/ButtonInfo");
            Host.Run(1f);
            // The capacity label starts with a count of 0, since nothing has been queued in the
            // new hangar. Only the prefix is checked, so the capacity after the slash can be
            // anything.
            Assert.StartsWith("0/", GameObject.Find("Main Camera/Interface/PopupManager/Popup(Clone)/PopupInfo(Clone)/Capacity/Label").GetComponent<TextMesh>().text);
            Assert.Empty(Host.Errors);
        }
    }

    // A seeded player with that much gold, in the camp: a main building, 20 diamonds, 300 oil.
    static void EnterCamp(GameServer server, int gold)
    {
        // The seed and the device user set the same gold and max_gold, so both sides start equal.
        // Only the device user carries max_oil, amountOfWorkers of 1 and planerank; the single
        // worker is what AmountOfBusyWorkers counts in the failure test.
        Play.Camp(server, "{\"players\": [{\"id\": 3, \"username\": \"Ann\", \"progress_state\": 4, \"multiplayer_progress_state\": 13, \"gold\": " + gold + ", \"max_gold\": 500, " +
            "\"oil\": 300, \"diamonds\": 20, \"objects\": [{\"type\": \"MainBuilding\", \"x\": 28, \"y\": 12, \"level\": 2}]}]}",
            "{\"id\": \"3\", \"username\": \"Ann\", \"progress_state\": \"4\", \"gold\": \"" + gold +
            "\", \"max_gold\": \"500\", \"oil\": \"300\", \"max_oil\": \"500\", \"diamonds\": \"20\", \"amountOfWorkers\": \"1\", \"planerank\": \"1\"}");
    }

    // From the camp's Build button, the resources' item of that type; its ghost goes where the camera
    // looks (on the headquarters, refused), is dragged to cell 27,6 and confirmed.
    static void PlaceGhost(string type, System.Action beforeConfirm = null)
    {
        Device.Execute("click Main Camera/Interface/MenuBottom/DefaultMenu/ButtonBuild");
        Host.Run(0.5f);
        Device.Execute("click MultiplayerBuildController/PreMenuHolder/ButtonResource");
        Host.Run(0.5f);
        Device.Execute("click MultiplayerBuildController/ResourceHolder/" + type);
        Device.Execute("click MultiplayerBuildController/ShopInfoHolder/ButtonBuild");
        Host.Run(1f);
        Device.Execute("click Main Camera/Interface/ButtonConfirm");
        Host.Run(0.5f);
        // The first confirm has to leave the building as a ghost, because the drag below moves the
        // Selecter's active building.
        Assert.Equal(BuildingItem.status.Ghost, Selecter.Instance.Active.Building.Data.State);
        Device.Execute("mousedrag Selecter -30 -121");
        Host.Run(0.5f);
        // The hook runs after the ghost is in place and before the confirm that sends the build
        // request.
        if (beforeConfirm != null)
            beforeConfirm();
        Device.Execute("click Main Camera/Interface/ButtonConfirm");
        Host.Run(0.5f);
    }

    static JToken[] Camp(GameServer server)
    {
        // The stored camp's objects are returned as an array so the tests can use Single and Where
        // on them.
        return Play.Stored(server, "camp?user=3")["objects"].ToArray();
    }
}
