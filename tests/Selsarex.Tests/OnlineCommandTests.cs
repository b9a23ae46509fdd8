using System.Linq;
using BraleDor;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using XtraOps;
using Xunit.Abstractions;

namespace Selsarex.Tests
{
    // 003's global classes of the same names would hide the online ones.
    using AcreCard = DalmeTia.AcreCard;
    using GameLogic = DalmeTia.GameLogic;
    using Utility = DalmeTia.Utility;
    using UtilityShelf = DalmeTia.UtilityShelf;

    using DalmeTia;

    /// <summary>002's online console commands (mp_*, steam_*), typed into the dev console as the start types a line of
    /// standard input, in a match hosted through the online scenes.</summary>
    public class OnlineCommandTests : EngineTest
    {
        readonly ITestOutputHelper output;
        public OnlineCommandTests(ITestOutputHelper o) { output = o; }
        string T(string l) { var s = Boot.Type(l); output.WriteLine(s); return s; }

        [Fact]
        public void TeamCheats_TheHostJoinsTheCpusTeamAndSharesItsLocker()
        {
            GameLogic logic = OnlineHost.Match();
            T("mp_give 2 Hatchet");
            Locker theirs = logic.GetPlayerNumberUtilityShelf(2).Lockers[0, 0];
            Assert.True(Engine.RunUntil(() => theirs.StoredUtility != null && logic.IsClientInputAllowed(0), 500));
            Utility hatchet = theirs.StoredUtility;

            T("mp_locker 2 0");                                                   // another team's locker stays shut
            Engine.Frames(100);
            Assert.Null(Utility.HeldUtility);

            Assert.Contains("Invalid team number", T("mp_setteam 2"));
            Assert.Equal(2, logic.GetPlayerTeamNumber(2));
            Assert.Contains("TEAM_1", T("mp_setteam 2 1").Split('\n').Last(l => l.Contains("CPU2")));
            Assert.Equal(1, logic.GetPlayerTeamNumber(2));
            T("mp_rule_AllowTeamUtilityShare true");
            Assert.True(logic.Rule_AllowTeamUtilityShare);

            T("mp_locker 2 0");                                                   // now a teammate's: the host takes the hatchet
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility == hatchet && logic.IsClientInputAllowed(0), 500));
            Assert.Contains("Invalid playernumber", T("mp_locker 9 0"));
            T("mp_locker 1");                                                     // and puts it in its own locker 1
            Locker own = logic.GetPlayerNumberUtilityShelf(1).Lockers.Cast<Locker>().ElementAt(1);
            Assert.True(Engine.RunUntil(() => own.StoredUtility == hatchet, 500));
        }

        [Fact]
        public void EnforceUtility_TheLiftBringsTheHostOnlyTheChosenUtility()
        {
            GameLogic logic = OnlineHost.Match();
            UtilityShelf shelf = logic.GetPlayerNumberUtilityShelf(1);
            Assert.Contains("Invalid UtilityType", T("mp_enforceutility 1 Shovel"));
            Assert.Equal(string.Empty, shelf.EnforceUtility);
            T("mp_enforceutility 1 Crowbar");
            AcreCard card = logic.FieldCards.Cast<AcreCard>().First(c => c.ValidateRequest_Use(1));
            card.SetAcreEvent(AcreCard.AcreEvents.FoundUtility);
            card.Use();
            Assert.True(Engine.RunUntil(() => shelf.UtilityLiftRef.ShelfSlot.StoredUtility != null, 1000));
            Assert.Equal(UtilityType.Crowbar, shelf.UtilityLiftRef.ShelfSlot.StoredUtility.UtilityType);
            T("mp_enforceutility 1");                                             // back to the room's utility pool
            Assert.Equal(string.Empty, shelf.EnforceUtility);
        }

        [Fact]
        public void WearSteamAvatar_TheRigsMaskAndShirtShowASteamUsersAvatar()
        {
            GameLogic logic = OnlineHost.Match();
            CinematicRig host = logic.GetPlayerNumberAIPlayer(1).CinematicRig, cpu = logic.GetPlayerNumberAIPlayer(2).CinematicRig;
            GameObject Mask(CinematicRig _rig) => OnlineScenes.Get<GameObject>(_rig, "imageMaskobj");
            var shirt = OnlineScenes.Get<UnityEngine.Rendering.Universal.DecalProjector>(cpu, "decalProjector");
            ulong user = Steamworks.SteamClient.SteamId.Value;

            Assert.Contains("Invalid avatar size", T("mp_wearMaskSteamAvatar 1 huge"));
            T("mp_wearMaskSteamAvatar 1 large");                                  // the host's own Steam avatar on the host's mask
            Assert.True(Mask(host).activeSelf);
            Assert.Equal(184, Mask(host).GetComponent<Renderer>().material.GetTexture("_BaseMap").width);

            T("mp_wearMaskSteamIdAvatar 2 " + user + " small");                  // a given Steam user's avatar on the CPU's mask
            Assert.True(Mask(cpu).activeSelf);
            Assert.Equal(32, Mask(cpu).GetComponent<Renderer>().material.GetTexture("_BaseMap").width);

            Assert.Contains("Failed to fetch", T("mp_wearShirtSteamIdAvatar 2 76561190000000999 medium"));   // a user with no avatar here
            Assert.False(shirt.gameObject.activeSelf);
            T("mp_wearShirtSteamIdAvatar 2 " + user + " medium");
            Assert.True(shirt.gameObject.activeSelf);
            Assert.Equal(64, shirt.material.GetTexture("Base_Map").width);
        }

        [Fact]
        public void SteamKeyboard_TheLobbyCodeKeyboardsPositionAndTheOverlayThatStaysShut()
        {
            UIMenuOnlineVS menu = OnlineHost.Menu();
            SteamKeyboard keyboard = Object.FindObjectOfType<SteamKeyboard>();
            Assert.Contains("'top' not provided", T("steam_kbPos 3"));
            Assert.Equal((0, 0), (OnlineScenes.Get<int>(keyboard, "posLeft"), OnlineScenes.Get<int>(keyboard, "posTop")));
            T("steam_kbPos 3 4");
            Assert.Equal((3, 4), (OnlineScenes.Get<int>(keyboard, "posLeft"), OnlineScenes.Get<int>(keyboard, "posTop")));
            Assert.Contains("False", T("steam_isBigPictureMode"));
            string shown = T("steam_openFloatKb");                               // outside Big Picture mode Steam shows no keyboard
            Assert.Contains("success:    " + false.Colored(), shown);
            Assert.Contains("left:       " + 3.Colored(), shown);
            Assert.Contains("ShowGamepadTextInput()", T("steam_openKb"));
            Assert.Equal(string.Empty, OnlineScenes.Get<TMPro.TMP_InputField>(menu, "tmpDodoCode").text);

            OnlineHost.Room(menu);                                                // the room has no text field, hence no keyboard
            Assert.Contains("No instance of SteamKeyboard found!", T("steam_kbPos 1 1"));
        }
    }
}