// Namespaces that the game's files import and use nothing from.
namespace CodeControl { }
namespace CodeMonkey { }
namespace CodeMonkey.Utils { }
namespace Invector { }
namespace MapModule { }
namespace UnitModule { }
namespace BuildingModule { }
namespace MyFogOfWar { }
namespace myUtils { }
namespace Pathfinding.Poly2Tri { }
