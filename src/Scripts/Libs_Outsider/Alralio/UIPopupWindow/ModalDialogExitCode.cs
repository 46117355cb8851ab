/// <summary>
/// Dialog exit codes, valued 0 to 3, and a parameterless exit callback.
/// </summary>
public enum ModalDialogExitCode
{
    OK,
    Yes,
    No,
    Close
}

public delegate void ModalDialogExitCallback();
