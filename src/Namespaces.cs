// Own namespaces that scripts import with "using" but that hold none of the types they use.
namespace AC { }
namespace Achievements { }
namespace Assets.Resources.Scripts.Internal.GameTypes { }
namespace Atreides { }
namespace BehaveMan { }
namespace BehaviorLibrary { }
namespace CI.PersistentDictionary { }
namespace Common { }
namespace Dralavan.PlayStyleTracking { }
namespace LA_Tools { }
namespace LocalisationSystem { }
namespace NetStuff { }
namespace Pellatia.Common { }
namespace Realtime.Messages { }
namespace XmlBehave { }
