// Namespaces of the game that its files import but whose own types are not among these scripts.
namespace TIO.Msgs.Msgs { }
namespace TIO.Debugger { }
namespace TIO.Housing { }
namespace TIO.Pooling { }
namespace TIO.DialogChoice { }
namespace TIO.CombatGrid { }
namespace TIO.Quests.DialogueActions { }
namespace TIO.Unity { }
namespace TIO.ScriptedEvents { }
namespace TIO.Variables { }
