namespace Zy
{
    // The event delegates of SESealControl, in the shapes of its COM source interface ControlEvents.
    public delegate void RecvMsgHandler(string msg);

    public delegate void SimpleHandler();

    public delegate void UploadImgFinish(string value);
}
