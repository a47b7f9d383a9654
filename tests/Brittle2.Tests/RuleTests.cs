/*
 * Checks the rules under play. Most of them use tiles built by hand, with NewTile and Connect,
 * apart from any map, so neighbours and enemy steps can be traced on a known layout. The rest
 * drive a GameRunner into chosen maps, or move pieces with setFirstTile, to reach breaking tiles,
 * losses and the end of the trial and the full game. Tests that turn Guide.IsTrialMode off set it
 * back in finally, because later tests expect trial mode.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Brittle2.Tests
{
    // The rules that play rests on.
    public class RuleTests
    {
        static Tile NewTile(int type, int column, int row)
        {
            // Cells are 66 apart, offset by -20. For example, column 2, row 1 gives (112, 46).
            return new Tile(type, new Vector2(column * 66 - 20, row * 66 - 20), null, null, Point.Zero);
        }

        static List<Tile> Connect(params Tile[] tiles)
        {
            // Every tile adds neighbours before any tile finalizes, so finalizing can see the
            // lists that every other tile has built.
            List<Tile> list = tiles.ToList();
            foreach (Tile tile in list)
            {
                tile.addNeighbors(list);
            }
            foreach (Tile tile in list)
            {
                tile.finalizeNeighbors(list);
            }
            return list;
        }

        [Fact]
        public void TilesConnectOnlyWhereBothHaveASideFacingTheOther()
        {
            // The grid is horizontal (1,1), bridge (2,1), upRight (1,2) and vertical (2,2).
            // upRight gets no neighbour because neither tile it faces has a side facing back.
            Tile horizontal = NewTile(10, 1, 1), bridge = NewTile(1, 2, 1), upRight = NewTile(6, 1, 2), vertical = NewTile(11, 2, 2);
            Connect(horizontal, bridge, upRight, vertical);
            Assert.Equal(new[] { bridge }, horizontal.getNeighbors());
            Assert.Equal(new[] { horizontal, vertical }, bridge.getNeighbors());
            Assert.Empty(upRight.getNeighbors());
            Assert.Equal(new[] { bridge }, vertical.getNeighbors());
        }

        [Fact]
        public void TheEnemyStepsTowardThePlayerCatchesItWhenNextToItAndWandersWhenCutOff()
        {
            // There are seven tiles in columns 1 to 5 and 7 to 8. Column 6 is missing, so row[4]
            // and row[5] are not joined.
            List<Tile> row = Connect(Enumerable.Range(1, 8).Where(x => x != 6).Select(x => NewTile(10, x, 1)).ToArray());
            Enemy enemy = new Enemy(null);
            enemy.setFirstTile(row[4], row[4].getPlayerLocation());
            // The player is on row[0], so the enemy on row[4] steps one tile closer, to row[3].
            enemy.updateLocation(row[0], row);
            Assert.Same(row[3], enemy.getCurrentTile());

            enemy.setFirstTile(row[1], row[1].getPlayerLocation());
            // An enemy next to the player moves onto the player's tile.
            enemy.updateLocation(row[0], row);
            Assert.Same(row[0], enemy.getCurrentTile());

            enemy.setFirstTile(row[5], row[5].getPlayerLocation());
            // An enemy on row[5] is cut off from the player by the gap and steps to row[6], its
            // only neighbour.
            enemy.updateLocation(row[0], row);
            Assert.Same(row[6], enemy.getCurrentTile());

            Player player = new Player(null);
            player.setFirstTile(row[0], row[0].getPlayerLocation());
            Enemy other = new Enemy(null);
            enemy.setFirstTile(row[2], row[2].getPlayerLocation());
            other.setFirstTile(row[4], row[4].getPlayerLocation());
            // updateEnemies moves each listed enemy one step toward the player's tile: row[2] goes
            // to row[1] and row[4] to row[3].
            player.updateEnemies(new List<Enemy> { enemy, other }, row);
            Assert.Same(row[1], enemy.getCurrentTile());
            Assert.Same(row[3], other.getCurrentTile());
        }

        [Fact]
        public void ATileBreaksOnItsThirdDepartureTheStartOnItsFourthACrackedOneOnItsFirst()
        {
            using (GameRunner runner = new GameRunner())
            {
                runner.Press(GameRunner.A, GameRunner.A);
                Tile start = runner.Tiles[0], next = runner.Tiles[1];
                // R L R L R leaves the start tile three times and the next tile twice. The sixth
                // move, L, is the next tile's third departure and breaks it.
                runner.Play("RLRLR");
                Assert.Contains(next, runner.Tiles);
                runner.Play("L");
                Assert.DoesNotContain(next, runner.Tiles);
                Assert.DoesNotContain(next, start.getNeighbors());
                // Going down leaves the start tile a fourth time, and it breaks.
                runner.Play("D");
                Assert.DoesNotContain(start, runner.Tiles);

                runner.Game.startMaps(3);
                Tile cracked = runner.Tiles[9];
                // RRRD is taken to end on Tiles[9]. Leaving it once breaks it.
                runner.Play("RRRD");
                Assert.Contains(cracked, runner.Tiles);
                runner.Play("U");
                Assert.DoesNotContain(cracked, runner.Tiles);
            }
        }

        [Fact]
        public void AMapIsLostWithNoNeighbourLeft()
        {
            using (GameRunner runner = new GameRunner())
            {
                runner.Press(GameRunner.A);
                runner.Game.startMaps(7);
                // The same pattern as above breaks the tile just left on the sixth move. The
                // player is then left with no neighbour, and the state becomes GameOver.
                runner.Play("RLRLR");
                Assert.Equal("InGame", runner.State);
                runner.Play("L");
                Assert.Equal("GameOver", runner.State);
            }
        }

        [Fact]
        public void AMapIsLostWalledInByEnemiesOrCaught()
        {
            using (GameRunner runner = new GameRunner())
            {
                runner.Press(GameRunner.A);
                runner.Game.startMaps(5);
                List<Tile> tiles = runner.Tiles;
                List<Enemy> enemies = runner.Enemies;
                // setFirstTile places each piece directly. An enemy on Tiles[1] alone does not end
                // the map, but with the second on Tiles[10] as well, the player on Tiles[0] is
                // walled in.
                runner.Manager.getPlayer().setFirstTile(tiles[0], tiles[0].getPlayerLocation());
                enemies[0].setFirstTile(tiles[1], tiles[1].getPlayerLocation());
                enemies[1].setFirstTile(tiles[20], tiles[20].getPlayerLocation());
                runner.Step(2);
                Assert.Equal("InGame", runner.State);
                enemies[1].setFirstTile(tiles[10], tiles[10].getPlayerLocation());
                runner.Step(2);
                Assert.Equal("GameOver", runner.State);

                runner.Press(GameRunner.A);
                Assert.Equal("InGame", runner.State);
                Tile start = runner.Manager.getPlayer().getCurrentTile();
                // After A retries, an enemy set on the player's own tile ends the map at once.
                runner.Enemies[0].setFirstTile(start, start.getPlayerLocation());
                runner.Step(2);
                Assert.Equal("GameOver", runner.State);
            }
        }

        [Fact]
        public void TheTrialCapsTheMapListAndStartLastMapAtTheFifthMap()
        {
            using (GameRunner runner = new GameRunner("9"))
            {
                // In trial mode a save of "9" still starts the last map at index 4, the fifth map.
                // Scrolling map select cannot reach past it either.
                runner.Press(GameRunner.A, GameRunner.Down, GameRunner.A);
                Assert.Equal(4, runner.CurrentMap);
                runner.Press(GameRunner.Start, GameRunner.Down, GameRunner.A, GameRunner.Down, GameRunner.Down, GameRunner.A);
                runner.Press(GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.A);
                Assert.Equal(4, runner.CurrentMap);
            }
            Guide.IsTrialMode = false;
            try
            {
                using (GameRunner runner = new GameRunner("9"))
                {
                    runner.Press(GameRunner.A, GameRunner.Down, GameRunner.A);
                    // With the trial off, the last map follows the save: 9 - 1 = 8.
                    Assert.Equal(8, runner.CurrentMap);
                    runner.Press(GameRunner.Start, GameRunner.Down, GameRunner.A, GameRunner.Down, GameRunner.Down, GameRunner.A);
                    runner.Press(GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.A);
                    Assert.Equal(6, runner.CurrentMap);
                }
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void TheFullGameEndsAfterTheLastMapOnTheGameWonScreen()
        {
            Guide.IsTrialMode = false;
            try
            {
                using (GameRunner runner = new GameRunner("36"))
                {
                    runner.Press(GameRunner.A);
                    // Turns on the fast speed before the last map starts.
                    runner.Game.setSpeed(true);
                    runner.Press(GameRunner.Down, GameRunner.A);
                    Assert.Equal(35, runner.CurrentMap);
                    List<Enemy> enemies = runner.Enemies;
                    // The enemies' start tiles pick one of four move lists. For example, enemy 0
                    // elsewhere and enemy 1 on Tiles[5] gives 2 + 0 = 2.
                    int start = (enemies[0].getCurrentTile() == runner.Tiles[9] ? 0 : 2) + (enemies[1].getCurrentTile() == runner.Tiles[5] ? 0 : 1);
                    runner.Play(new[]
                    {
                        "UDUUDDDURURLURRRRDURRDRDURULLLLDDDLUDULLLDDLURRURRURLULLLDDDDURURRRDURR",
                        "RRDDRRUULLUURRRRRDDLLUURRDDLLLLLDLDUUUURRRDRDRRRURLDDDLLLLLLLUUUUDURR",
                        "RRDLUULRURRRDDRDDULUUULLLDURRRRRLRRRRDULLLLDLDLLLULDDRRURRLRRRRDDRRU",
                        "URRURRRDDDDRRUULLDLDLLUUUURRRRRDDLLLLLDDRRRUURRDRLRURLUULLLDDLUDDDU"
                    }[start]);
                    runner.Step(3);
                    Assert.Equal("GameWon", runner.State);
                    runner.Press(GameRunner.A);
                    Assert.Equal("Start", runner.State);
                }
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void EveryMapIsWellFormed()
        {
            Maps maps = new Maps();
            Assert.Equal(36, maps.getNumberOfMaps());
            for (int i = 0; i < maps.getNumberOfMaps(); i++)
            {
                int[] map = maps.getMap(i);
                // Each map has 50 cells, with values from 0 to 12. Nonzero cells are tiles, and
                // the index checks below count only those.
                Assert.Equal(50, map.Length);
                Assert.All(map, cell => Assert.InRange(cell, 0, 12));
                int tiles = map.Count(cell => cell != 0);
                int[] other = maps.getOtherInformation(i);
                Assert.InRange(other[0], 0, tiles - 1);
                Assert.True(other[1] > 0);
                // Enemy locations come in pairs, and each is an index into the map's tiles.
                Assert.Equal(0, maps.getEnemyLocations(i).Length % 2);
                Assert.All(maps.getEnemyLocations(i), index => Assert.InRange(index, 0, tiles - 1));
                Assert.All(maps.getTilesBreaking(i), index => Assert.InRange(index, 0, tiles - 1));
            }
            maps.setIsTrial(false);
            // getMap also sets the current map. The loop leaves it on 35, the last map without the
            // trial.
            Assert.True(maps.atLastMap());
            maps.getMap(4);
            Assert.False(maps.atLastMap());
            maps.setIsTrial(true);
            // In trial mode, map 4 counts as the last map.
            Assert.True(maps.atLastMap());
        }
    }
}
