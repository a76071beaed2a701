// Stand-ins for the SDKs the game calls: placeholder.
namespace Plugins { }
