/// <summary>
/// Names the physics layer numbers that Bullet and Character compare with a collider's layer. They
/// must match the project's layer settings.
/// </summary>
public static class GameLayers
{
    public class Layer
    {
        public readonly int Value;

        public Layer(int value)
        {
            Value = value;
        }
    }

    public static readonly Layer HitBox = new Layer(8);
    public static readonly Layer Tree = new Layer(9);
    public static readonly Layer Wall = new Layer(10);
    public static readonly Layer Box = new Layer(11);
    public static readonly Layer Weapon = new Layer(12);
}
