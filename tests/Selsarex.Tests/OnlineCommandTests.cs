using System.Linq;
using BraleDor;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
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
    }
}