namespace WCClient.Code
{
    public delegate void OnSynchDataErrorHandler(object sender, SynchDataErrorEventArgs e);
}
