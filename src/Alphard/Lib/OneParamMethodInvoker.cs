/*
 * Delegate type for callbacks that take one object argument and return nothing.
 */
namespace Alphard.Lib
{
	public delegate void OneParamMethodInvoker(object param);

}
