// PlayAudio imports this namespace; nothing in it is used, and declaring it is enough for the using.
namespace GMGD
{
}
