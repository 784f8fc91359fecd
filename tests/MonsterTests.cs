/*
 * These tests check that monsters chase the player, fall behind a runner, blow apart after enough
 * bursts, and stand again 15 s later.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MonsterRunner3D.Tests
{
    public class MonsterTests
    {
        /// <summary>
        /// Height is ignored, since monsters move only over the ground.
        /// </summary>
        private static float Gap(Monster m, Vec3 p)
        {
            return (new Vec3(m.Position.X, 0, m.Position.Z) - new Vec3(p.X, 0, p.Z)).Length();
        }

        [Fact]
        public void MonstersChaseAndCatchAPlayerStandingStill()
        {
            using (var game = new TestGame())
            {
                var monsters = game.Get<List<Monster>>("monsters");
                Vec3 p = game.Get<Vec3>("playerPos");
                float[] before = monsters.Select(m => Gap(m, p)).ToArray();
                game.Run(0.016f);
                for (int i = 0; i < monsters.Count; i++) Assert.True(Gap(monsters[i], p) < before[i]);

                // A player standing still must be caught within 10 s.
                game.Run(10f);
                Assert.True(game.Get<bool>("isGameOver"));
            }
        }

        [Fact]
        public void RunningPlayerOutrunsEveryMonster()
        {
            using (var game = new TestGame())
            {
                var monsters = game.Get<List<Monster>>("monsters");
                float[] before = monsters.Select(m => Gap(m, game.Get<Vec3>("playerPos"))).ToArray();
                game.Press(Keys.W);
                game.Run(3f);
                // The player runs at 9.5 m/s, against 6.5 for a small monster and 4.5 for the
                // giant, so every gap should grow.
                for (int i = 0; i < before.Length; i++) Assert.True(Gap(monsters[i], game.Get<Vec3>("playerPos")) > before[i]);
            }
        }

        [Fact]
        public void BurstsBlowMonstersApartAndTheyStandAgainAfter15s()
        {
            using (var game = new TestGame())
            {
                var monsters = game.Get<List<Monster>>("monsters");
                Monster giant = monsters.Single(m => m.IsGiant);
                Monster small = monsters.First(m => !m.IsGiant);
                // A small monster has 3 HP and the giant 30, so one burst per HP point blows each
                // apart.
                for (int i = 0; i < 3; i++) game.Detonate(small.Position);
                Assert.True(small.IsBlownUp);
                for (int i = 0; i < 29; i++) game.Detonate(giant.Position);
                Assert.Equal(1, giant.CurrentHP);
                Assert.False(giant.IsBlownUp);
                game.Detonate(giant.Position);
                Assert.True(giant.IsBlownUp);

                // Alone with the giant's pieces, standing where it fell apart.
                monsters.RemoveAll(m => m != giant);
                // The test relies on this timer keeping other monsters out of the 15 s wait.
                game.Set("monsterSpawnTimer", -100f);
                Vec3 fell = giant.Position;
                game.Set("playerPos", new Vec3(fell.X, 2.2f, fell.Z));
                // 14.9 s is about 931 steps, just under 15 s, so the giant is still in pieces. It
                // does not move, and a player standing on it is not caught.
                game.Run(14.9f);
                Assert.True(giant.IsBlownUp);
                Assert.False(game.Get<bool>("isGameOver"));
                Assert.Equal(fell.Z, giant.Position.Z);
                // By now every piece has landed and rests at 0.45 or 0.08 times Scale, well under
                // 1.2 times Scale.
                Assert.All(giant.PiecePos, piece => Assert.InRange(piece.Y, 0f, 1.2f * giant.Scale));

                // The extra 0.2 s pushes past 15 s: the giant stands again at full HP, where the
                // player stands, and catches the player at once.
                game.Run(0.2f);
                Assert.False(giant.IsBlownUp);
                Assert.Equal(30, giant.CurrentHP);
                Assert.True(game.Get<bool>("isGameOver"));
            }
        }
    }
}
