public class UnionExample : SingletonMono<UnionExample>
{
    public void InitSDK() { }

    public void LoadRewardVideoAd() { }
}
