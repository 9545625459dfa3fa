/*
 * Short-backed protocol codes whose names carry the decimal form of their hexadecimal value:
 * Code384 is 0x0180, since 1*256 + 8*16 = 384. Code0 is zero and so the default, and the listing
 * is not sorted by value.
 */
namespace JalroNia.DB2
{
	internal enum ProtocolCode: short
	{	
		Code0				 = 0x0000,
		Code384				 = 0x0180,
		Code385				 = 0x0181,

		Code386				 = 0x0182,
		Code388				 = 0x0184,

		Code389				 = 0x0185,
		Code392				 = 0x0188,
		Code393				 = 0x0189,
		Code396				 = 0x018C,

		Code397				 = 0x018D,
		Code400				 = 0x0190,
		Code401				 = 0x0191,
		Code404				 = 0x0194,

		Code405				 = 0x0195,
		Code408				 = 0x0198,

		Code409				 = 0x0199,
		Code412				 = 0x019C,
		Code413				 = 0x019D,
		Code448				 = 0x01C0,

		Code449				 = 0x01C1,
		Code452				 = 0x01C4,

		Code453				 = 0x01C5,
		Code456				 = 0x01C8,

		Code457				 = 0x01C9,
		Code460				 = 0x01CC,

		Code461				 = 0x01CD,
		Code464				 = 0x01D0,

		Code465				 = 0x01D1,
		Code468				 = 0x01D4,

		Code469				 = 0x01D5,
		Code472				 = 0x01D8,

		Code473				 = 0x01D9,
		Code476				 = 0x01DC,

		Code477				 = 0x01DD,
		Code480				 = 0x01E0,

		Code481				 = 0x01E1,
		Code484				 = 0x01E4,

		Code485				 = 0x01E5,
		Code488				 = 0x01E8,

		Code489				 = 0x01E9,
		Code492				 = 0x01EC,

		Code493				 = 0x01ED,
		Code496				 = 0x01F0,

		Code497				 = 0x01F1,
		Code500				 = 0x01F4,

		Code501				 = 0x01F5,
		Code504				 = 0x01F8,

		Code505				 = 0x01F9,
		Code804				 = 0x0324,

		Code805				 = 0x0325,
		Code808				 = 0x0328,

		Code809				 = 0x0329,
		Code812				 = 0x032C,

		Code813				 = 0x032D,
		Code904				 = 0x0388,

		Code905				 = 0x0389,
		Code916				 = 0x0394,

		Code917				 = 0x0395,
		Code920				 = 0x0398,

		Code921				 = 0x0399,
		Code924				 = 0x039C,

		Code925				 = 0x039D,
		Code960				 = 0x03C0,

		Code961				 = 0x03C1,
		Code964				 = 0x03C4,

		Code965				 = 0x03C5,
		Code968				 = 0x03C8,

		Code969				 = 0x03C9,
		Code972				 = 0x03CC,

		Code973				 = 0x03CD,
		Code996				 = 0x03E4,

		Code997				 = 0x03E5,
		Code2436			 = 0x0984,

		Code2437			 = 0x0985,
		/// <summary>
		/// Codes 912, 913, 908 and 909 lie below 2436 yet are declared after it; values, not
		/// positions, define them.
		/// </summary>
		Code912				 = 0x0390,

		Code913				 = 0x0391,
		Code908				 = 0x038C,
				
		Code909				 = 0x038D,
		Code988				 = 0x03DC, 
				
		Code989				 = 0x03DD,
		/// <summary>
		/// Code988Alias and Code989Alias repeat the values of Code988 and Code989, so each pair
		/// compares equal and ToString on 0x03DC may return either name.
		/// </summary>
		Code988Alias		 = 0x03DC,
		Code989Alias		 = 0x03DD
	}
}
