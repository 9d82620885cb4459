using UnityEngine;

public enum AspectRatio
{
	  /// <summary>
	  /// Values encode the ratio's digits as an identifier, not the ratio itself; the trailing
	  /// comments give the real width/height.
	  /// </summary>
	  Aspect4by3	= 43		// 1.333333f
	, Aspect5by4	= 54		// 1.25f
	, Aspect16by9	= 169		// 1.777777f
	, Aspect16by10	= 1610      // 1.6f
	, Aspect3by2	= 32		// 1.5f
	, AspectCustom1024x600 = 1024600// WSVGA (7-9-10 tablets  1.7066666666666666666666666666667f)
	, AspectCustom800x480 = 800480	// 	(phones)		   1.6666666666666666666666666666667f)
	, AspectOthers	= 0			// others		 -1.0f
}


/// <summary>
/// Supported platforms.
/// </summary>
public enum Platform
{
	  iPhone			=	1
	, WebPlayer			=	2
	, iPad				= 	3
	, iPhoneRetina		= 	4
	, Standalone		= 	5
	, Android			= 	6
	, iOSFull			= 	7
	, iOSLite			= 	8
	, AndroidFull		= 	9
	, AndroidLite		=  10
	, QNX				= 	11
}
