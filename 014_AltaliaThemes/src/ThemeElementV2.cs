using Altalia.Serialization;

namespace Altalia.Themes
{
}
