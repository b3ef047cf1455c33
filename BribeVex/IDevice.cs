/// <summary>
/// Platform contract for device information, the keyboard and the navigation bar.
/// </summary>
public interface IDevice
{
    string GetIdentifier();
    bool IsAndroidAPILevel33OrHigher();
    bool IsAndroidAPILevel35OrHigher();
    void FixKeyboard();
    void UnFixKeyboard();
    void HideKeyboard();
    /// <summary>
    /// The navigation bar height in pixels, 0 when there is none.
    /// </summary>
    int GetBottomNavBarHeight();
}
