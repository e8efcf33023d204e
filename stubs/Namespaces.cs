// Stand-in for SDKs and engine modules the scripts only import: each namespace, kept by one internal type.
namespace Firebase { static class Imported { } }
namespace Prime31 { static class Imported { } }
namespace TigerForge { static class Imported { } }
namespace ElephantSDK { static class Imported { } }
namespace Funly.SkyStudio { static class Imported { } }
namespace TMPro { static class Imported { } }
namespace PathologicalGames { static class Imported { } }
namespace UnityEngine.SceneManagement { static class Imported { } }
