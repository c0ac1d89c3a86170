// Stand-in for the namespace of the 3Dconnexion TDxInput library: the game imports it and uses nothing.
namespace TDx.TDxInput { internal static class Placeholder { } }
