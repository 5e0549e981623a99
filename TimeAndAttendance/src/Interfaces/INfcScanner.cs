namespace TimeAndAttendance.Interfaces
{
    public delegate void OnTagReadEventHandler(string strTagID);

    public delegate void OnReadAbortedEventHandler();

    /// <summary>
    /// The platform's tag reader: StartRead makes this reader the one that receives OnTagRead.
    /// </summary>
    public interface INfcScanner
    {
        event OnTagReadEventHandler OnTagRead;
        event OnReadAbortedEventHandler OnReadAborted;

        bool Available { get; }

        bool InstanceBased { get; }

        void StartRead();
    }
}
