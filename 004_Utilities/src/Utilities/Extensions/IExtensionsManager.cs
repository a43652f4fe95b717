namespace Utilities.Extensions
{
}
