namespace Garteno.Database.Enums
{
    public enum Sexes
    {
        None,
        M,
        F
    }

    /// <summary>
    /// The side of the body a photo is taken of. None comes first and stands for no position.
    /// </summary>
    public enum ImagePositions
    {
        None,
        Front,
        Back,
        Left,
        Right
    }
}
