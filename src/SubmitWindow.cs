using FairyGUI;

public class SubmitWindow : Window
{
}
