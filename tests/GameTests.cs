/*
 * These tests drive the game through key and mouse events and fixed 0.016 s steps, and read and
 * set its private fields by name. They check running, strafing, turning, pickups, throwing,
 * bursts, being caught and restarting.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace MonsterRunner3D.Tests
{
    public class GameTests
    {
        [Fact]
        public void RunAndStrafe()
        {
            using (var game = new TestGame())
            {
                game.Press(Keys.W);
                game.Run(1f);
                Vec3 p = game.Get<Vec3>("playerPos");
                // One second is about 62 steps of 0.016 s, so at 9.5 m/s Z lands near 9.4 or 9.6,
                // inside this range.
                Assert.InRange(p.Z, 9.3f, 9.7f);
                Assert.Equal(0f, p.X);

                game.Release(Keys.W);
                game.Press(Keys.D);
                game.Run(1.5f);
                // At running speed, 1.5 s of strafing would cover more than 14 m, so an X of
                // exactly 9.2 means the sideways move is expected to stop at that edge. Z must
                // stay where the forward run left it.
                Assert.Equal(9.2f, game.Get<Vec3>("playerPos").X);
                Assert.Equal(p.Z, game.Get<Vec3>("playerPos").Z, 3);
            }
        }

        [Fact]
        public void TurnThenRunTheNewWay()
        {
            using (var game = new TestGame())
            {
                // E and Right are expected to turn the same way; together, 0.8 s of turning must
                // give a yaw near 1.9 rad.
                game.Press(Keys.E);
                game.Run(0.4f);
                game.Release(Keys.E);
                game.Press(Keys.Right);
                game.Run(0.4f);
                game.Release(Keys.Right);
                float yaw = game.Get<float>("playerYaw");
                Assert.InRange(yaw, 1.8f, 2f);

                game.Press(Keys.W);
                game.Run(0.5f);
                Vec3 p = game.Get<Vec3>("playerPos");
                // This only holds because the run starts at X = Z = 0, as the first test's numbers
                // also show, and forward is (sin yaw, 0, cos yaw).
                Assert.Equal((float)System.Math.Atan2(p.X, p.Z), yaw, 3);
            }
        }

        [Fact]
        public void PickUpAndRoadKeepsBeingLaid()
        {
            using (var game = new TestGame())
            {
                var pickups = game.Get<List<FirecrackerItem>>("roadPickups");
                var near = pickups[0];
                // Putting the first pickup right beside the player must collect it in one step,
                // raising ammo from the starting 3 to 4.
                near.Position = new Vec3(1.5f, 0.8f, 0.5f);
                game.Run(0.016f);
                Assert.Equal(4, game.Get<int>("ammo"));
                Assert.DoesNotContain(near, pickups);

                // After a jump to Z = 600, pickups are expected to be laid past 680 and dropped
                // behind 560.
                game.Set("playerPos", new Vec3(0, 2.2f, 600));
                game.Run(0.016f);
                Assert.Contains(pickups, fi => fi.Position.Z > 680);
                Assert.DoesNotContain(pickups, fi => fi.Position.Z < 560);
            }
        }

        [Fact]
        public void ThrowTakesAmmoOnlyWhileAllowed()
        {
            using (var game = new TestGame())
            {
                var thrown = game.Get<List<ThrownFirecracker>>("thrown");
                game.Press(Keys.Space);
                game.LeftClick();
                // Space and a left click each throw once, so 3 ammo becomes 1, and the throw goes
                // ahead along +Z.
                Assert.Equal(2, thrown.Count);
                Assert.Equal(1, game.Get<int>("ammo"));
                Assert.True(thrown[0].Velocity.Z > 20f);

                // Space with no ammo, then a click while the game is over, must both throw
                // nothing.
                game.Set("ammo", 0);
                game.Press(Keys.Space);
                game.Set("ammo", 3);
                game.Set("isGameOver", true);
                game.LeftClick();
                Assert.Equal(2, thrown.Count);
            }
        }

        [Fact]
        public void ThrownFirecrackerBurstsIntoFadingSparks()
        {
            using (var game = new TestGame())
            {
                var thrown = game.Get<List<ThrownFirecracker>>("thrown");
                var particles = game.Get<List<ExplosionParticle>>("particles");
                game.Press(Keys.Space);
                int steps = 0;
                while (thrown.Count > 0 && steps++ < 200) game.Run(0.016f);
                Assert.Empty(thrown);
                Assert.Equal(24, particles.Count);

                // Each spark's Life must fall from 1 to 0 within about 0.6 s.
                game.Run(0.6f);
                Assert.Empty(particles);
            }
        }

        [Fact]
        public void CaughtEndsTheGameAndROnlyThenRestarts()
        {
            using (var game = new TestGame())
            {
                // R before the game is over must not restart, so the ammo set to 7 stays.
                game.Press(Keys.R);
                game.Set("ammo", 7);
                game.Press(Keys.R);
                Assert.Equal(7, game.Get<int>("ammo"));

                var monsters = game.Get<List<Monster>>("monsters");
                // A monster 0.5 m from the player catches it in a single step; after that,
                // survival time must stay frozen.
                monsters[1].Position = new Vec3(0.5f, 0, 0);
                game.Run(0.016f);
                Assert.True(game.Get<bool>("isGameOver"));
                float time = game.Get<float>("survivalTime");
                game.Run(1f);
                Assert.Equal(time, game.Get<float>("survivalTime"));

                // Restarting resets ammo to 3 and time to 0, and leaves three monsters, exactly
                // one of them a giant.
                game.Press(Keys.R);
                Assert.False(game.Get<bool>("isGameOver"));
                Assert.Equal(3, game.Get<int>("ammo"));
                Assert.Equal(0f, game.Get<float>("survivalTime"));
                Assert.Equal(3, monsters.Count);
                Assert.Single(monsters, m => m.IsGiant);
            }
        }
    }
}
