/// <summary>
/// Opens the OptionsWindow prefab as a modal window through ModalWindow.
/// </summary>
public class OptionsWindow : ModalWindow {
    public static OptionsWindow Show() {
        return Show<OptionsWindow>("OptionsWindow");
    }
}
