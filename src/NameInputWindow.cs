public class NameInputWindow : MessageWindow {
}
