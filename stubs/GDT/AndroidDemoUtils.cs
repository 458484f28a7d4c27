// Stand-in for the GDT demo's Android helper (the twin of src/IOSDemoUtils.cs); there is no native view to show.
public class AndroidDemoUtils
{
    public static void ShowView(object view, bool show) { }
}
