// Stand-in for outside namespaces the scripts name only in `using` lines and use nothing from (MiniJSON, QuickSave, DOTween,
// psai, VacuumShaders, Standard Assets, orientation helper, ...). A namespace exists in C# only with a type in it, so each
// holds one internal placeholder that nothing can see.

namespace MiniJSON { internal class Placeholder { } }                              // MiniJSON (5 menus)
namespace CI.QuickSave { internal class Placeholder { } }                          // QuickSave
namespace DG.Tweening { internal class Placeholder { } }                           // DOTween (2 shop files)
namespace Stores { internal class Placeholder { } }
namespace GameSchedule { internal class Placeholder { } }
namespace FenneVioCommon { internal class Placeholder { } }
namespace WordprocessorSupport { internal class Placeholder { } }
namespace Rewired.Utils.Platforms.Windows { internal class Placeholder { } }       // Rewired's Windows helpers (PlayerAccount)
namespace psai.net { internal class Placeholder { } }                              // psai music engine (MenuMatch)
namespace Immersive.OrientationHelper { internal class Placeholder { } }           // orientation helper
namespace UnityStandardAssets.ImageEffects { internal class Placeholder { } }      // Standard Assets image effects
namespace UnityStandardAssets.CrossPlatformInput { internal class Placeholder { } } // Standard Assets cross-platform input (MenuGameMode)
namespace VacuumShaders { internal class Placeholder { } }                         // VacuumShaders (Stick)
namespace UnityEngine.Profiling { internal class Placeholder { } }                 // the engine's profiler (FPSLimiter)
namespace UnityEngine.Assertions { internal class Placeholder { } }                // the engine's assertions (MenuWheelFortune)
namespace UnityEngine.Serialization { internal class Placeholder { } }             // the engine's serialization attributes (MenuWheelFortune)
