namespace WCClient.Code
{
    public delegate void OnSynchDataSuccessHandler(object sender, SynchDataSuccessEventArgs e);
}
