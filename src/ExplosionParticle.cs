using System.Drawing;

namespace MonsterRunner3D
{
    // A spark of a burst; Life runs from 1 down to 0.
    public class ExplosionParticle
    {
        public Vec3 Position;
        public Vec3 Velocity;
        public Color Col;
        public float Life = 1f;

        public ExplosionParticle(Vec3 position, Vec3 velocity, Color col)
        {
            Position = position;
            Velocity = velocity;
            Col = col;
        }
    }
}
