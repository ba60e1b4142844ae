namespace Awesomium.Core { }
namespace Awesomium.Windows.Controls { }
