// Revit API stand-in: members part 014 calls.
