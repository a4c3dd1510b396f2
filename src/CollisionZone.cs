// Where a car was hit
public enum CollisionZone
{
    Front,
    Back,
    Side
}
