/*
 * Holds the four 32-bit starting state words, A through D, of MD5.
 */
namespace MD5
{
	public enum MD5InitializerConstant : uint
	{
		A = 1732584193u,
		B = 4023233417u,
		C = 2562383102u,
		D = 271733878u
	}
}
