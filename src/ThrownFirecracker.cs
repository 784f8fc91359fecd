namespace MonsterRunner3D
{
    // A firecracker in flight after a throw.
    public class ThrownFirecracker
    {
        public Vec3 Position;
        public Vec3 Velocity;
        public float Spin;

        public ThrownFirecracker(Vec3 position, Vec3 velocity)
        {
            Position = position;
            Velocity = velocity;
        }
    }
}
