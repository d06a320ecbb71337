/// <summary>
/// The gamepad's face buttons, in the column order of GuitarHeroManager's arrays.
/// </summary>
public enum Buttons
{
    West,
    East,
    North,
    South
}
