public class TopOnManager : SingletonMono<TopOnManager>
{
    public void showAdConfirm() { }
}
