// The Rrx family's joins to a class that stands in another family under another prefix.
global using RrxCsvFiler = Jalranix.DrxUtils.DrxCsvFiler;
