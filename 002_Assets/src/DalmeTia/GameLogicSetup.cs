/*
 * Serializable setup record grouping field size, card index arrays, deck, shelf and player
 * references, per-player bounds arrays and boolean game-rule switches.
 */
using XtraOps.Types;
using XtraOps;

namespace DalmeTia
{
	[System.Serializable]
	[Unused]
	public struct GameLogicSetupConfig
    {
		public MatrixSize fieldSize;

		//Other
		public int[] towerCardIndicies;
		public int[] openingCardIndicies;

		//Refs
		public AcreCard cardDeck;
		public AcreCard[] utilityShelves;
		public AcreCard[] aiPlayers;

		//2d
		public int[][] playerFieldBounds_xyXY;

		//Game Rules
		public bool rule_AllowTeamUtilityShare;
		public bool rule_AllowTeamMemoryShare;
		public bool rule_AllowDoublingDow;
    }
}
