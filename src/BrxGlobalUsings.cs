// The Brx family's joins to a class that stands in another family under another prefix.
global using BrxBitFlag = Jalranix.RrxUtils.RrxBitFlag;
global using BrxTolerance = Jalranix.RrxUtils.RrxTolerance;
global using BrxIHelpExecutor = Jalranix.RrxUtils.RrxIHelpExecutor;
global using BrxViewData = Jalranix.RrxDataManagers.RrxViewData;
global using BrxJournal = Jalranix.RrxUtils.RrxJournal;
