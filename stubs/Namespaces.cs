// Stand-in for the namespaces of the 3Dconnexion TDxInput library and the drabetia scripts: the game imports them and uses nothing.
namespace TDx.TDxInput { internal static class Placeholder { } }
namespace drabetia { internal static class Placeholder { } }
