/// <summary>
/// One day of the daily reward table.
/// </summary>
public class DailyRewardType
{
    //金币数
    public int num1;
}
