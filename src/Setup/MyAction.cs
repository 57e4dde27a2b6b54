namespace Setup
{
    /// <summary>
    /// Work that Frmlogin.MyInvoke runs on the UI thread.
    /// </summary>
    public delegate void MyAction();
}
