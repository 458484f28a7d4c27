/*
 * A FairyGUI window type that adds nothing to Window.
 */
using FairyGUI;

public class TipWindow : Window
{
}
