/// <summary>
/// The settings sliders.
/// </summary>
public enum eSlider
{
    Music
}
