// The goals import Crossing.AudioSystem; the namespace holds nothing the scripts call yet.
namespace Crossing.AudioSystem
{
}
