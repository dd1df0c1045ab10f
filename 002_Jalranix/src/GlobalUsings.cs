// The Brx family's joins to a class that stands in another family under another prefix.
