// The Drx family's joins to a class that stands in another family under another prefix.
global using DrxIntIntId = Jalranix.BrxUtils.BrxIntIntId;
global using DrxLogManager = Jalranix.RrxDiagnosis.RrxLogManager;
global using DrxIContourDetection = Jalranix.BrxDataManagers.BrxIContourDetection;
global using DrxCurveCore = Jalranix.RrxGeometry.RrxCurveCore;
global using DrxUiInvisibleSplitContainer = Jalranix.RrxUi.RrxUiInvisibleSplitContainer;
global using DrxUiComboBoxExtended = Jalranix.RrxUi.RrxUiComboBoxExtended;
global using DrxFileInfo = Jalranix.RrxUi.RrxFileInfo;
global using DrxUiUtil = Jalranix.BrxUi.BrxUiUtil;
global using DrxComputationHeightManager = Jalranix.RrxDataManagers.RrxComputationHeightManager;
