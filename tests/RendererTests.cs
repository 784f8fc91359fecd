/*
 * These tests paint the game, or a single box, into a bitmap and check chosen pixels for the road,
 * the monsters, and boxes ahead of or behind the eye.
 */
using System.Drawing;
using Xunit;

namespace MonsterRunner3D.Tests
{
    public class RendererTests
    {
        /// <summary>
        /// Scans a 300 by 240 pixel area around the centre, every second pixel, for the strong blue
        /// of a monster's body or legs.
        /// </summary>
        private static bool BlueNearMiddle(Bitmap bmp)
        {
            for (int x = bmp.Width / 2 - 150; x < bmp.Width / 2 + 150; x += 2)
                for (int y = bmp.Height / 2 - 120; y < bmp.Height / 2 + 120; y += 2)
                {
                    Color c = bmp.GetPixel(x, y);
                    if (c.B > 150 && c.R < 100 && c.G < 130) return true;
                }
            return false;
        }

        [Fact]
        public void RoadAheadAndGiantOnlyWhenTurnedRound()
        {
            using (var game = new TestGame())
            {
                using (Bitmap ahead = game.Picture())
                {
                    Color road = ahead.GetPixel(ahead.Width / 2 - 100, ahead.Height - 50);
                    // Road grey has equal R and G and only a little more B, which the sky and
                    // grass colours fail.
                    Assert.True(road.R > 40 && road.R == road.G && road.B - road.R < 20, road.ToString());
                    Assert.False(BlueNearMiddle(ahead));
                }
                // Turned round, the eye faces the giant standing behind the start.
                game.Set("playerYaw", (float)System.Math.PI);
                using (Bitmap back = game.Picture()) Assert.True(BlueNearMiddle(back));
            }
        }

        [Fact]
        public void BoxAheadIsCentredAndBoxBehindIsNotDrawn()
        {
            var eye = new Vec3(0, 2, 0);
            var size = new Vec3(1, 1, 1);
            using (var bmp = new Bitmap(200, 120))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // With yaw 0 the eye looks along +Z, so a box at Z = -6 is behind it: every face
                // is clipped away and the bitmap stays transparent.
                Renderer3D.DrawBox(g, new Vec3(0, 2, -6), size, 0.3f, Color.Red, eye, 0, 200, 120);
                for (int x = 0; x < 200; x++)
                    for (int y = 0; y < 120; y++) Assert.Equal(0, bmp.GetPixel(x, y).ToArgb());

                // The box is level with the eye, 6 m ahead; with f = 120 its half-width of about
                // 0.6 m spans roughly 14 pixels. It covers the centre, but not pixel (100, 20) or
                // pixel (30, 60).
                Renderer3D.DrawBox(g, new Vec3(0, 2, 6), size, 0.3f, Color.Red, eye, 0, 200, 120);
                Assert.True(bmp.GetPixel(100, 60).R > 100);
                Assert.Equal(0, bmp.GetPixel(100, 20).ToArgb());
                Assert.Equal(0, bmp.GetPixel(30, 60).ToArgb());
            }
        }
    }
}
