namespace WCClient.Forms
{
    public partial class frmMain
    {
    }
}
