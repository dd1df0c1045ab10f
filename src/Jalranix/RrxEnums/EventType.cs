namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Application, document, file and view events as integers 0 to 27 without gaps; kInvalid is
    /// -2, not -1. Most come as an -ing and -ed pair that are not adjacent in order, for example
    /// kDocumentSaving is 12 while kDocumentSaved is 10, so never derive one from the other by
    /// adding one.
    /// </summary>
    public enum EventType
    {
        kInvalid = -2,
        kApplicationClosing = 0,
        kDialogBoxShowing = 1,
        kDocumentClosed = 2,
        kDocumentClosing = 3,
        kDocumentCreated = 4,
        kDocumentCreating = 5,
        kDocumentOpened = 6,
        kDocumentOpening = 7,
        kDocumentPrinted = 8,
        kDocumentPrinting = 9,
        kDocumentSaved = 10,
        kDocumentSavedAs = 11,
        kDocumentSaving = 12,
        kDocumentSavingAs = 13,
        kDocumentSynchronizedWithCentral = 14,
        kDocumentSynchronizingWithCentral = 15,
        kDocumentChanged = 16,
        kElementsChanged = 17,
        kFileExported = 18,
        kFileExporting = 19,
        kFileImported = 20,
        kFileImporting = 21,
        kIdling = 22,
        kViewActivated = 23,
        kViewActivating = 24,
        kViewPrinted = 25,
        kViewPrinting = 26,
        kDACHCommandExecutedFirstTime = 27
    }
}
