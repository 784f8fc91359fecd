namespace MonsterRunner3D
{
    // A firecracker lying on the road, waiting to be picked up.
    public class FirecrackerItem
    {
        public Vec3 Position;
        public float Phase;

        public FirecrackerItem(Vec3 position, float phase)
        {
            Position = position;
            Phase = phase;
        }
    }
}
