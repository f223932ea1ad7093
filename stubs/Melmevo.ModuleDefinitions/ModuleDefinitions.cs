// Stand-in for the maker's Melmevo.ModuleDefinitions library. VideoVBOX Setup uses none of its types
// (its `using` lines are gone); App() only checks at start that Melmevo.ModuleDefinitions.dll stands
// beside the exe, so this project builds an assembly of that name and nothing more.
