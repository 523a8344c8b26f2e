// Stand-ins for libraries that src/ names only in `using` lines and uses nothing of (SimpleJSON,
// UniLinq, Live2D, BestHTTP, KopiLua): each namespace holds one internal marker so that it exists
// for those lines; nothing else is needed.
namespace SimpleJSON { internal static class Marker { } }
namespace UniLinq { internal static class Marker { } }
namespace Live2D { internal static class Marker { } }
namespace BestHTTP { internal static class Marker { } }
namespace KopiLua { internal static class Marker { } }
