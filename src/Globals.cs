/*
 * Declares a delegate type for methods that take all their arguments in one object array.
 */
namespace Anagrams
{
    public delegate void MethodCallInvoker(object[] o); //delegate
}
