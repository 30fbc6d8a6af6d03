/*
 * Imports the generic collections and declares a void callback that receives event parameters as a
 * string-keyed object dictionary.
 */
using System.Collections.Generic;

public delegate void GameEventDelegate(Dictionary<string, object> parameters);
