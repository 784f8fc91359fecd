using System;

namespace MonsterRunner3D
{
    // An eight-legged blue monster: chases the player, bursts into pieces and stands again.
    public class Monster
    {
        public Vec3 Position;
        public bool IsGiant;
        public float Scale;
        public int CurrentHP;
        public float HitFlash;
        public bool IsBlownUp;
        public float RebuildTimer;
        public float Yaw; // facing, forward is (sin, 0, cos) as for the player
        public float WalkPhase;
        // While blown up: piece 0 is the body, 1 to 8 the legs.
        public Vec3[] PiecePos = new Vec3[9];
        public Vec3[] PieceVel = new Vec3[9];

        public Monster(Vec3 position, bool isGiant, Random rnd)
        {
            Position = position;
            IsGiant = isGiant;
            Scale = isGiant ? 2.4f : 0.85f + (float)rnd.NextDouble() * 0.3f;
            CurrentHP = MaxHP;
        }

        private int MaxHP { get { return IsGiant ? 30 : 3; } }

        public void Update(float dt, Vec3 playerPos, Random rnd)
        {
            HitFlash = Math.Max(0, HitFlash - dt * 4f);
            if (IsBlownUp)
            {
                RebuildTimer += dt;
                for (int i = 0; i < 9; i++)
                {
                    PieceVel[i].Y -= 15f * dt;
                    PiecePos[i] += PieceVel[i] * dt;
                    // A piece rests on the ground once it lands.
                    float rest = (i == 0 ? 0.45f : 0.08f) * Scale;
                    if (PiecePos[i].Y <= rest)
                    {
                        PiecePos[i].Y = rest;
                        PieceVel[i] = new Vec3(0, 0, 0);
                    }
                }
                // Stands again where it fell apart, whole.
                if (RebuildTimer >= 15f)
                {
                    IsBlownUp = false;
                    CurrentHP = MaxHP;
                }
                return;
            }

            // Walks over the ground toward the player, slower than the player's 9.5 m/s.
            Vec3 toPlayer = new Vec3(playerPos.X - Position.X, 0, playerPos.Z - Position.Z);
            float dist = toPlayer.Length();
            if (dist < 0.01f) return;
            float speed = IsGiant ? 4.5f : 6.5f;
            Position += toPlayer * (Math.Min(speed * dt, dist) / dist);
            Yaw = (float)Math.Atan2(toPlayer.X, toPlayer.Z);
            WalkPhase += dt * speed * 1.5f / Scale;
        }

        public void Explode(Random rnd)
        {
            IsBlownUp = true;
            RebuildTimer = 0;
            for (int i = 0; i < 9; i++)
            {
                PiecePos[i] = Position + new Vec3(0, 1.1f * Scale, 0);
                PieceVel[i] = new Vec3((float)(rnd.NextDouble() * 16 - 8), 4f + (float)rnd.NextDouble() * 8f, (float)(rnd.NextDouble() * 16 - 8));
            }
        }
    }
}
