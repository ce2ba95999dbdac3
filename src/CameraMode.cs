/// <summary>
/// The camera's two modes, Normal (0) and CloseUp (1).
/// </summary>
public enum CameraMode
{
    Normal,
    CloseUp
}
