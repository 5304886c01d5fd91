/// <summary>
/// What a layer is pushed with: two numbers and anything else the layer needs.
/// </summary>
public class Message
{
    public int arg1;
    public int arg2;
    public object extra;
}
