namespace TarpanViewManager
{
    public delegate void EncodingChangedDelegate(object sender, string encoding);
}
