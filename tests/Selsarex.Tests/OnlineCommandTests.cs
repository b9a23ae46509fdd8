/*
 * Each test hosts a room through OnlineSceneTests, usually starts the match, types commands with
 * Boot.Type and checks the console's returned text and the game state it changed. Engine.RunUntil
 * runs frames until its condition holds or the frame budget ends, and its result is asserted,
 * because commands act over frames rather than at once. The order of commands matters: seats,
 * teams and rules are set before the actions that depend on them.
 */
using System.Linq;
using BraleDor;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using XtraOps;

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
        /// <summary>
        /// Another team's locker stays shut until mp_setteam moves CPU 2 onto team 1 and team
        /// sharing is turned on; the second mp_locker differs from the first only by those two
        /// steps.
        /// </summary>
        [Fact]
        public void TeamCheats_TheHostJoinsTheCpusTeamAndSharesItsLocker()
        {
            GameLogic logic = OnlineSceneTests.StartMatch(OnlineSceneTests.HostRoom());
            Boot.Type("mp_give 2 Hatchet");
            Locker theirs = logic.GetPlayerNumberUtilityShelf(2).Lockers[0, 0];
            // Waits for the hatchet in CPU 2's first locker and for host input (client 0) being
            // allowed.
            Assert.True(Engine.RunUntil(() => theirs.StoredUtility != null && logic.IsClientInputAllowed(0), 500));
            Utility hatchet = theirs.StoredUtility;

            Boot.Type("mp_locker 2 0");                                       // another team's locker stays shut
            // The refusal shows only as an absence, so frames are run before checking that nothing
            // is held.
            Engine.Frames(100);
            Assert.Null(Utility.HeldUtility);

            // With no team number the command prints the error and the seat stays on team 2.
            Assert.Contains("Invalid team number", Boot.Type("mp_setteam 2"));
            Assert.Equal(2, logic.GetPlayerTeamNumber(2));
            // The output spans several lines, so the last line naming CPU2 carries its new team.
            Assert.Contains("TEAM_1", Boot.Type("mp_setteam 2 1").Split('\n').Last(l => l.Contains("CPU2")));
            Assert.Equal(1, logic.GetPlayerTeamNumber(2));
            Boot.Type("mp_rule_AllowTeamUtilityShare true");
            Assert.True(logic.Rule_AllowTeamUtilityShare);

            Boot.Type("mp_locker 2 0");                                       // now a teammate's: the host takes the hatchet
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility == hatchet && logic.IsClientInputAllowed(0), 500));
            // Seat 9 is rejected.
            Assert.Contains("Invalid playernumber", Boot.Type("mp_locker 9 0"));
            Boot.Type("mp_locker 1");                                         // and puts it in its own locker 1
            // Enumerating a rectangular array goes row by row, so element 1 is Lockers[0, 1], the
            // second locker of the first row.
            Locker own = logic.GetPlayerNumberUtilityShelf(1).Lockers.Cast<Locker>().ElementAt(1);
            Assert.True(Engine.RunUntil(() => own.StoredUtility == hatchet, 500));
        }

        [Fact]
        public void EnforceUtility_TheLiftBringsTheHostOnlyTheChosenUtility()
        {
            GameLogic logic = OnlineSceneTests.StartMatch(OnlineSceneTests.HostRoom());
            UtilityShelf shelf = logic.GetPlayerNumberUtilityShelf(1);
            // An unknown type is refused and leaves EnforceUtility empty.
            Assert.Contains("Invalid UtilityType", Boot.Type("mp_enforceutility 1 Shovel"));
            Assert.Equal(string.Empty, shelf.EnforceUtility);
            Boot.Type("mp_enforceutility 1 Crowbar");
            // Takes the first card the host may flip and forces FoundUtility, so the lift brings a
            // utility.
            AcreCard card = logic.FieldCards.Cast<AcreCard>().First(c => c.ValidateRequest_Use(1));
            card.SetAcreEvent(AcreCard.AcreEvents.FoundUtility);
            OnlineSceneTests.Click(card);
            Assert.True(Engine.RunUntil(() => shelf.UtilityLiftRef.ShelfSlot.StoredUtility != null, 1000));
            Assert.Equal(UtilityType.Crowbar, shelf.UtilityLiftRef.ShelfSlot.StoredUtility.UtilityType);
            // With no type given, EnforceUtility is cleared back to empty.
            Boot.Type("mp_enforceutility 1");                                 // back to the room's utility pool
            Assert.Equal(string.Empty, shelf.EnforceUtility);
        }

        [Fact]
        public void WearSteamAvatar_TheRigsMaskAndShirtShowASteamUsersAvatar()
        {
            GameLogic logic = OnlineSceneTests.StartMatch(OnlineSceneTests.HostRoom());
            CinematicRig host = logic.GetPlayerNumberAIPlayer(1).CinematicRig, cpu = logic.GetPlayerNumberAIPlayer(2).CinematicRig;
            // Reads each rig's private serialized mask object.
            GameObject Mask(CinematicRig _rig) => Serialized.Get<GameObject>(_rig, "imageMaskobj");
            var shirt = Serialized.Get<UnityEngine.Rendering.Universal.DecalProjector>(cpu, "decalProjector");
            ulong user = Steamworks.SteamClient.SteamId.Value;

            // "huge" is not a size, so the command prints an error.
            Assert.Contains("Invalid avatar size", Boot.Type("mp_wearMaskSteamAvatar 1 huge"));
            Boot.Type("mp_wearMaskSteamAvatar 1 large");                      // the host's own Steam avatar on the host's mask
            Assert.True(Mask(host).activeSelf);
            // The asserted texture widths tie each size word to a resolution: large 184, small 32,
            // medium 64.
            Assert.Equal(184, Mask(host).GetComponent<Renderer>().material.GetTexture("_BaseMap").width);

            Boot.Type("mp_wearMaskSteamIdAvatar 2 " + user + " small");       // a given Steam user's avatar on the CPU's mask
            Assert.True(Mask(cpu).activeSelf);
            Assert.Equal(32, Mask(cpu).GetComponent<Renderer>().material.GetTexture("_BaseMap").width);

            // When the fetch fails the shirt projector stays inactive.
            Assert.Contains("Failed to fetch", Boot.Type("mp_wearShirtSteamIdAvatar 2 76561190000000999 medium"));  // a user with no avatar here
            Assert.False(shirt.gameObject.activeSelf);
            Boot.Type("mp_wearShirtSteamIdAvatar 2 " + user + " medium");
            Assert.True(shirt.gameObject.activeSelf);
            Assert.Equal(64, shirt.material.GetTexture("Base_Map").width);
        }

        [Fact]
        public void SteamKeyboard_TheLobbyCodeKeyboardsPositionAndTheOverlayThatStaysShut()
        {
            UIMenuOnlineVS menu = OnlineSceneTests.OnlineMenu();
            SteamKeyboard keyboard = Object.FindObjectOfType<SteamKeyboard>();
            // With only one number the command prints its usage, and the keyboard position stays
            // (0, 0).
            string usage = Boot.Type("steam_kbPos 3");
            Assert.Contains("'top' not provided", usage);
            Assert.Contains("Set Steam keyboard position.", usage);                 // the usage names the command as typed
            Assert.Equal((0, 0), (Serialized.Get<int>(keyboard, "posLeft"), Serialized.Get<int>(keyboard, "posTop")));
            Boot.Type("steam_kbPos 3 4");
            Assert.Equal((3, 4), (Serialized.Get<int>(keyboard, "posLeft"), Serialized.Get<int>(keyboard, "posTop")));
            Assert.Contains("False", Boot.Type("steam_isBigPictureMode"));
            string shown = Boot.Type("steam_openFloatKb");                    // outside Big Picture mode Steam shows no keyboard
            // Reports the position set above even though opening failed.
            Assert.Contains("success:    " + false.Colored(), shown);
            Assert.Contains("left:       " + 3.Colored(), shown);
            Assert.Contains("ShowGamepadTextInput()", Boot.Type("steam_openKb"));
            // Nothing the keyboards did reached the lobby code field.
            Assert.Equal(string.Empty, Serialized.Get<TMPro.TMP_InputField>(menu, "tmpDodoCode").text);

            OnlineSceneTests.HostRoom(menu);                                                // the room has no text field, hence no keyboard
            Assert.Contains("No instance of SteamKeyboard found!", Boot.Type("steam_kbPos 1 1"));
        }

        [Fact]
        public void CpuMemoryAndSmoothCamera_TheOverlayLabelsWhatTheCpuSawAndTheCameraLerps()
        {
            GameLogic logic = OnlineSceneTests.StartMatch(OnlineSceneTests.HostRoom());
            AIPlayer cpu = logic.GetPlayerNumberAIPlayer(2);
            // The card is not on fire, not a tower and on the host's side, and is forced to Redraw
            // so its label is known.
            AcreCard seen = logic.FieldCards.Cast<AcreCard>().First(c => !c.IsOnFire && !c.IsTowerCard && c.IsOwnedByPlayerNumber(1));
            seen.SetAcreEvent(AcreCard.AcreEvents.Redraw);
            cpu.SpyglassMemoryAdmit(seen);                                        // as the CPU's spyglass peek does
            var labels = Serialized.Get<System.Collections.IEnumerable>(LineDrawer.Instance, "guiTextStyleQueue");
            // Joins the text of every queued label; empty means nothing is drawn.
            string Shown() => string.Concat(labels.Cast<object>().Select(l => Serialized.Get<string>(l, "text")));

            Assert.Contains("Invalid playernumber", Boot.Type("mp_ai_showmemory 9 true"));
            Engine.Frames(5);
            // The invalid seat draws nothing even after frames run.
            Assert.Equal("", Shown());
            Boot.Type("mp_ai_showmemory 2 true");                             // the card the CPU remembers is labelled R (redraw)
            Assert.Contains("R", Shown());

            CameraController camera = CameraController.Instance;
            // With no argument the command prints its usage and leaves smoothing off.
            Assert.Contains("Usage", Boot.Type("mp_smoothcam"));
            Assert.False(camera.SmoothCamera);
            Boot.Type("mp_smoothcam true");                                   // the 60 Hz lerp, stepped every frame
            Assert.True(camera.SmoothCamera);
            // Turning smoothing on switches the lerp speed to the camera's 60 Hz value.
            Assert.Equal(Serialized.Get<float>(camera, "lerpSpeed60Hz"), camera.LerpSpeed);
        }
    }
}
