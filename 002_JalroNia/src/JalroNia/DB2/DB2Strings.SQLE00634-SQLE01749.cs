/*
 * Exposes a block of localized message texts as read-only static properties of DB2Strings, one per
 * key from SQLE00634 up to SQLE01749, in ascending order with gaps between numbers. Every getter
 * follows the same path: it passes its own name as the key, together with the class-wide
 * resourceCulture, to ResourceManager.GetString and returns the result. Nothing in this code
 * stores a value, so each read repeats the lookup and reflects resourceCulture as it stands at
 * that moment. The properties share only ResourceManager and resourceCulture, and need no call
 * order among themselves.
 */
namespace JalroNia.DB2
{
	internal partial class DB2Strings
	{
		/// <summary>
		/// The string literal in the getter, not the property name, decides which resource entry is
		/// read. The two are kept identical by hand: renaming the property without changing
		/// "SQLE00634" leaves the lookup as it was, while editing only the literal points this
		/// property at another entry with no compile-time error.
		/// </summary>
		internal static string SQLE00634
		{
			// Only a getter is declared, so callers cannot replace the text. Changing a message
			// means editing the resource entry keyed "SQLE00634", not this code.
			get
			{
				// ResourceManager and DB2Strings.resourceCulture are both read at call time. If
				// resourceCulture changes between two reads of this property, the second read asks
				// for the text under the new culture, because nothing here keeps the earlier
				// answer. The result is returned exactly as GetString yields it, with no null
				// check and no fallback text. A key absent from the resources therefore reaches
				// the caller as whatever GetString returns in that case.
				return ResourceManager.GetString("SQLE00634", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00637
		{
			get
			{
				return ResourceManager.GetString("SQLE00637", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00638
		{
			get
			{
				return ResourceManager.GetString("SQLE00638", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00644
		{
			get
			{
				return ResourceManager.GetString("SQLE00644", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00647
		{
			get
			{
				return ResourceManager.GetString("SQLE00647", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00648
		{
			get
			{
				return ResourceManager.GetString("SQLE00648", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00658
		{
			get
			{
				return ResourceManager.GetString("SQLE00658", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00659
		{
			get
			{
				return ResourceManager.GetString("SQLE00659", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00667
		{
			get
			{
				return ResourceManager.GetString("SQLE00667", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00668
		{
			get
			{
				return ResourceManager.GetString("SQLE00668", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00669
		{
			get
			{
				return ResourceManager.GetString("SQLE00669", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00670
		{
			get
			{
				return ResourceManager.GetString("SQLE00670", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00672
		{
			get
			{
				return ResourceManager.GetString("SQLE00672", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00673
		{
			get
			{
				return ResourceManager.GetString("SQLE00673", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00680
		{
			get
			{
				return ResourceManager.GetString("SQLE00680", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00683
		{
			get
			{
				return ResourceManager.GetString("SQLE00683", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00696
		{
			get
			{
				return ResourceManager.GetString("SQLE00696", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00697
		{
			get
			{
				return ResourceManager.GetString("SQLE00697", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00707
		{
			get
			{
				return ResourceManager.GetString("SQLE00707", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00713
		{
			get
			{
				return ResourceManager.GetString("SQLE00713", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00719
		{
			get
			{
				return ResourceManager.GetString("SQLE00719", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00720
		{
			get
			{
				return ResourceManager.GetString("SQLE00720", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00721
		{
			get
			{
				return ResourceManager.GetString("SQLE00721", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00722
		{
			get
			{
				return ResourceManager.GetString("SQLE00722", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00723
		{
			get
			{
				return ResourceManager.GetString("SQLE00723", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00724
		{
			get
			{
				return ResourceManager.GetString("SQLE00724", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00727
		{
			get
			{
				return ResourceManager.GetString("SQLE00727", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00740
		{
			get
			{
				return ResourceManager.GetString("SQLE00740", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00746
		{
			get
			{
				return ResourceManager.GetString("SQLE00746", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00750
		{
			get
			{
				return ResourceManager.GetString("SQLE00750", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00751
		{
			get
			{
				return ResourceManager.GetString("SQLE00751", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00752
		{
			get
			{
				return ResourceManager.GetString("SQLE00752", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00773
		{
			get
			{
				return ResourceManager.GetString("SQLE00773", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00774
		{
			get
			{
				return ResourceManager.GetString("SQLE00774", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00776
		{
			get
			{
				return ResourceManager.GetString("SQLE00776", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00777
		{
			get
			{
				return ResourceManager.GetString("SQLE00777", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00778
		{
			get
			{
				return ResourceManager.GetString("SQLE00778", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00779
		{
			get
			{
				return ResourceManager.GetString("SQLE00779", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00780
		{
			get
			{
				return ResourceManager.GetString("SQLE00780", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00781
		{
			get
			{
				return ResourceManager.GetString("SQLE00781", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00782
		{
			get
			{
				return ResourceManager.GetString("SQLE00782", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00783
		{
			get
			{
				return ResourceManager.GetString("SQLE00783", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00785
		{
			get
			{
				return ResourceManager.GetString("SQLE00785", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00787
		{
			get
			{
				return ResourceManager.GetString("SQLE00787", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00789
		{
			get
			{
				return ResourceManager.GetString("SQLE00789", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00797
		{
			get
			{
				return ResourceManager.GetString("SQLE00797", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00798
		{
			get
			{
				return ResourceManager.GetString("SQLE00798", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00801
		{
			get
			{
				return ResourceManager.GetString("SQLE00801", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00802
		{
			get
			{
				return ResourceManager.GetString("SQLE00802", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00803
		{
			get
			{
				return ResourceManager.GetString("SQLE00803", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00804
		{
			get
			{
				return ResourceManager.GetString("SQLE00804", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00805
		{
			get
			{
				return ResourceManager.GetString("SQLE00805", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00808
		{
			get
			{
				return ResourceManager.GetString("SQLE00808", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00811
		{
			get
			{
				return ResourceManager.GetString("SQLE00811", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00817
		{
			get
			{
				return ResourceManager.GetString("SQLE00817", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00818
		{
			get
			{
				return ResourceManager.GetString("SQLE00818", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00822
		{
			get
			{
				return ResourceManager.GetString("SQLE00822", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00840
		{
			get
			{
				return ResourceManager.GetString("SQLE00840", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00842
		{
			get
			{
				return ResourceManager.GetString("SQLE00842", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00843
		{
			get
			{
				return ResourceManager.GetString("SQLE00843", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00845
		{
			get
			{
				return ResourceManager.GetString("SQLE00845", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00846
		{
			get
			{
				return ResourceManager.GetString("SQLE00846", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00859
		{
			get
			{
				return ResourceManager.GetString("SQLE00859", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00865
		{
			get
			{
				return ResourceManager.GetString("SQLE00865", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00866
		{
			get
			{
				return ResourceManager.GetString("SQLE00866", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00868
		{
			get
			{
				return ResourceManager.GetString("SQLE00868", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00880
		{
			get
			{
				return ResourceManager.GetString("SQLE00880", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00881
		{
			get
			{
				return ResourceManager.GetString("SQLE00881", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00882
		{
			get
			{
				return ResourceManager.GetString("SQLE00882", DB2Strings.resourceCulture);
			}
		}
		
		/// <summary>
		/// SQLE00900 to SQLE00906 are one of the runs with consecutive numbers. Each property in a
		/// run still performs its own independent lookup, so adding or removing one entry affects
		/// no neighbour.
		/// </summary>
		internal static string SQLE00900
		{
			get
			{
				return ResourceManager.GetString("SQLE00900", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00901
		{
			get
			{
				return ResourceManager.GetString("SQLE00901", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00902
		{
			get
			{
				return ResourceManager.GetString("SQLE00902", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00903
		{
			get
			{
				return ResourceManager.GetString("SQLE00903", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00904
		{
			get
			{
				return ResourceManager.GetString("SQLE00904", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00905
		{
			get
			{
				return ResourceManager.GetString("SQLE00905", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00906
		{
			get
			{
				return ResourceManager.GetString("SQLE00906", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00908
		{
			get
			{
				return ResourceManager.GetString("SQLE00908", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00909
		{
			get
			{
				return ResourceManager.GetString("SQLE00909", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00910
		{
			get
			{
				return ResourceManager.GetString("SQLE00910", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00911
		{
			get
			{
				return ResourceManager.GetString("SQLE00911", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00912
		{
			get
			{
				return ResourceManager.GetString("SQLE00912", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00913
		{
			get
			{
				return ResourceManager.GetString("SQLE00913", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00917
		{
			get
			{
				return ResourceManager.GetString("SQLE00917", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00918
		{
			get
			{
				return ResourceManager.GetString("SQLE00918", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00920
		{
			get
			{
				return ResourceManager.GetString("SQLE00920", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00925
		{
			get
			{
				return ResourceManager.GetString("SQLE00925", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00926
		{
			get
			{
				return ResourceManager.GetString("SQLE00926", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00930
		{
			get
			{
				return ResourceManager.GetString("SQLE00930", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00931
		{
			get
			{
				return ResourceManager.GetString("SQLE00931", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00950
		{
			get
			{
				return ResourceManager.GetString("SQLE00950", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00951
		{
			get
			{
				return ResourceManager.GetString("SQLE00951", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00952
		{
			get
			{
				return ResourceManager.GetString("SQLE00952", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00954
		{
			get
			{
				return ResourceManager.GetString("SQLE00954", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00955
		{
			get
			{
				return ResourceManager.GetString("SQLE00955", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00956
		{
			get
			{
				return ResourceManager.GetString("SQLE00956", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00958
		{
			get
			{
				return ResourceManager.GetString("SQLE00958", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00959
		{
			get
			{
				return ResourceManager.GetString("SQLE00959", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00960
		{
			get
			{
				return ResourceManager.GetString("SQLE00960", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00964
		{
			get
			{
				return ResourceManager.GetString("SQLE00964", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00966
		{
			get
			{
				return ResourceManager.GetString("SQLE00966", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00967
		{
			get
			{
				return ResourceManager.GetString("SQLE00967", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00968
		{
			get
			{
				return ResourceManager.GetString("SQLE00968", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00969
		{
			get
			{
				return ResourceManager.GetString("SQLE00969", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00970
		{
			get
			{
				return ResourceManager.GetString("SQLE00970", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00972
		{
			get
			{
				return ResourceManager.GetString("SQLE00972", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00973
		{
			get
			{
				return ResourceManager.GetString("SQLE00973", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00974
		{
			get
			{
				return ResourceManager.GetString("SQLE00974", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00975
		{
			get
			{
				return ResourceManager.GetString("SQLE00975", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00976
		{
			get
			{
				return ResourceManager.GetString("SQLE00976", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00977
		{
			get
			{
				return ResourceManager.GetString("SQLE00977", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00978
		{
			get
			{
				return ResourceManager.GetString("SQLE00978", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00979
		{
			get
			{
				return ResourceManager.GetString("SQLE00979", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00980
		{
			get
			{
				return ResourceManager.GetString("SQLE00980", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00982
		{
			get
			{
				return ResourceManager.GetString("SQLE00982", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00983
		{
			get
			{
				return ResourceManager.GetString("SQLE00983", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00984
		{
			get
			{
				return ResourceManager.GetString("SQLE00984", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00985
		{
			get
			{
				return ResourceManager.GetString("SQLE00985", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00986
		{
			get
			{
				return ResourceManager.GetString("SQLE00986", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00987
		{
			get
			{
				return ResourceManager.GetString("SQLE00987", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00990
		{
			get
			{
				return ResourceManager.GetString("SQLE00990", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00992
		{
			get
			{
				return ResourceManager.GetString("SQLE00992", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00994
		{
			get
			{
				return ResourceManager.GetString("SQLE00994", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00996
		{
			get
			{
				return ResourceManager.GetString("SQLE00996", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE00998
		{
			get
			{
				return ResourceManager.GetString("SQLE00998", DB2Strings.resourceCulture);
			}
		}
		
		/// <summary>
		/// The numbers step from the 00998 entry to 01001 here. Every key keeps five zero-padded
		/// digits after SQLE, so writing "SQLE1001" in the literal would be a different key from
		/// "SQLE01001" and would not find this entry.
		/// </summary>
		internal static string SQLE01001
		{
			get
			{
				return ResourceManager.GetString("SQLE01001", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01003
		{
			get
			{
				return ResourceManager.GetString("SQLE01003", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01007
		{
			get
			{
				return ResourceManager.GetString("SQLE01007", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01008
		{
			get
			{
				return ResourceManager.GetString("SQLE01008", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01013
		{
			get
			{
				return ResourceManager.GetString("SQLE01013", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01015
		{
			get
			{
				return ResourceManager.GetString("SQLE01015", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01022
		{
			get
			{
				return ResourceManager.GetString("SQLE01022", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01023
		{
			get
			{
				return ResourceManager.GetString("SQLE01023", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01024
		{
			get
			{
				return ResourceManager.GetString("SQLE01024", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01031
		{
			get
			{
				return ResourceManager.GetString("SQLE01031", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01032
		{
			get
			{
				return ResourceManager.GetString("SQLE01032", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01033
		{
			get
			{
				return ResourceManager.GetString("SQLE01033", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01034
		{
			get
			{
				return ResourceManager.GetString("SQLE01034", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01035
		{
			get
			{
				return ResourceManager.GetString("SQLE01035", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01036
		{
			get
			{
				return ResourceManager.GetString("SQLE01036", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01038
		{
			get
			{
				return ResourceManager.GetString("SQLE01038", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01039
		{
			get
			{
				return ResourceManager.GetString("SQLE01039", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01040
		{
			get
			{
				return ResourceManager.GetString("SQLE01040", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01041
		{
			get
			{
				return ResourceManager.GetString("SQLE01041", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01042
		{
			get
			{
				return ResourceManager.GetString("SQLE01042", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01044
		{
			get
			{
				return ResourceManager.GetString("SQLE01044", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01045
		{
			get
			{
				return ResourceManager.GetString("SQLE01045", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01046
		{
			get
			{
				return ResourceManager.GetString("SQLE01046", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01051
		{
			get
			{
				return ResourceManager.GetString("SQLE01051", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01056
		{
			get
			{
				return ResourceManager.GetString("SQLE01056", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01060
		{
			get
			{
				return ResourceManager.GetString("SQLE01060", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01068
		{
			get
			{
				return ResourceManager.GetString("SQLE01068", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01084
		{
			get
			{
				return ResourceManager.GetString("SQLE01084", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01085
		{
			get
			{
				return ResourceManager.GetString("SQLE01085", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01091
		{
			get
			{
				return ResourceManager.GetString("SQLE01091", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01093
		{
			get
			{
				return ResourceManager.GetString("SQLE01093", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01094
		{
			get
			{
				return ResourceManager.GetString("SQLE01094", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01095
		{
			get
			{
				return ResourceManager.GetString("SQLE01095", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01097
		{
			get
			{
				return ResourceManager.GetString("SQLE01097", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01098
		{
			get
			{
				return ResourceManager.GetString("SQLE01098", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01105
		{
			get
			{
				return ResourceManager.GetString("SQLE01105", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01106
		{
			get
			{
				return ResourceManager.GetString("SQLE01106", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01107
		{
			get
			{
				return ResourceManager.GetString("SQLE01107", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01108
		{
			get
			{
				return ResourceManager.GetString("SQLE01108", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01109
		{
			get
			{
				return ResourceManager.GetString("SQLE01109", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01111
		{
			get
			{
				return ResourceManager.GetString("SQLE01111", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01112
		{
			get
			{
				return ResourceManager.GetString("SQLE01112", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01113
		{
			get
			{
				return ResourceManager.GetString("SQLE01113", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01114
		{
			get
			{
				return ResourceManager.GetString("SQLE01114", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01115
		{
			get
			{
				return ResourceManager.GetString("SQLE01115", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01116
		{
			get
			{
				return ResourceManager.GetString("SQLE01116", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01117
		{
			get
			{
				return ResourceManager.GetString("SQLE01117", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01118
		{
			get
			{
				return ResourceManager.GetString("SQLE01118", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01119
		{
			get
			{
				return ResourceManager.GetString("SQLE01119", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01120
		{
			get
			{
				return ResourceManager.GetString("SQLE01120", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01129
		{
			get
			{
				return ResourceManager.GetString("SQLE01129", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01130
		{
			get
			{
				return ResourceManager.GetString("SQLE01130", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01131
		{
			get
			{
				return ResourceManager.GetString("SQLE01131", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01132
		{
			get
			{
				return ResourceManager.GetString("SQLE01132", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01133
		{
			get
			{
				return ResourceManager.GetString("SQLE01133", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01134
		{
			get
			{
				return ResourceManager.GetString("SQLE01134", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01139
		{
			get
			{
				return ResourceManager.GetString("SQLE01139", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01144
		{
			get
			{
				return ResourceManager.GetString("SQLE01144", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01145
		{
			get
			{
				return ResourceManager.GetString("SQLE01145", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01163
		{
			get
			{
				return ResourceManager.GetString("SQLE01163", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01164
		{
			get
			{
				return ResourceManager.GetString("SQLE01164", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01178
		{
			get
			{
				return ResourceManager.GetString("SQLE01178", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01180
		{
			get
			{
				return ResourceManager.GetString("SQLE01180", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01181
		{
			get
			{
				return ResourceManager.GetString("SQLE01181", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01182
		{
			get
			{
				return ResourceManager.GetString("SQLE01182", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01183
		{
			get
			{
				return ResourceManager.GetString("SQLE01183", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01184
		{
			get
			{
				return ResourceManager.GetString("SQLE01184", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01186
		{
			get
			{
				return ResourceManager.GetString("SQLE01186", DB2Strings.resourceCulture);
			}
		}
		
		/// <summary>
		/// A property can be read before resourceCulture has been given a value. The lookup then
		/// passes whatever resourceCulture holds at that moment, and this code adds no default
		/// culture of its own.
		/// </summary>
		internal static string SQLE01204
		{
			get
			{
				return ResourceManager.GetString("SQLE01204", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01216
		{
			get
			{
				return ResourceManager.GetString("SQLE01216", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01217
		{
			get
			{
				return ResourceManager.GetString("SQLE01217", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01218
		{
			get
			{
				return ResourceManager.GetString("SQLE01218", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01219
		{
			get
			{
				return ResourceManager.GetString("SQLE01219", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01221
		{
			get
			{
				return ResourceManager.GetString("SQLE01221", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01222
		{
			get
			{
				return ResourceManager.GetString("SQLE01222", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01223
		{
			get
			{
				return ResourceManager.GetString("SQLE01223", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01224
		{
			get
			{
				return ResourceManager.GetString("SQLE01224", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01225
		{
			get
			{
				return ResourceManager.GetString("SQLE01225", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01226
		{
			get
			{
				return ResourceManager.GetString("SQLE01226", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01227
		{
			get
			{
				return ResourceManager.GetString("SQLE01227", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01229
		{
			get
			{
				return ResourceManager.GetString("SQLE01229", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01233
		{
			get
			{
				return ResourceManager.GetString("SQLE01233", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01245
		{
			get
			{
				return ResourceManager.GetString("SQLE01245", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01247
		{
			get
			{
				return ResourceManager.GetString("SQLE01247", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01248
		{
			get
			{
				return ResourceManager.GetString("SQLE01248", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01281
		{
			get
			{
				return ResourceManager.GetString("SQLE01281", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01282
		{
			get
			{
				return ResourceManager.GetString("SQLE01282", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01284
		{
			get
			{
				return ResourceManager.GetString("SQLE01284", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01285
		{
			get
			{
				return ResourceManager.GetString("SQLE01285", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01286
		{
			get
			{
				return ResourceManager.GetString("SQLE01286", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01290
		{
			get
			{
				return ResourceManager.GetString("SQLE01290", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01291
		{
			get
			{
				return ResourceManager.GetString("SQLE01291", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01293
		{
			get
			{
				return ResourceManager.GetString("SQLE01293", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01294
		{
			get
			{
				return ResourceManager.GetString("SQLE01294", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01295
		{
			get
			{
				return ResourceManager.GetString("SQLE01295", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01302
		{
			get
			{
				return ResourceManager.GetString("SQLE01302", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01303
		{
			get
			{
				return ResourceManager.GetString("SQLE01303", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01304
		{
			get
			{
				return ResourceManager.GetString("SQLE01304", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01305
		{
			get
			{
				return ResourceManager.GetString("SQLE01305", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01309
		{
			get
			{
				return ResourceManager.GetString("SQLE01309", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01322
		{
			get
			{
				return ResourceManager.GetString("SQLE01322", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01323
		{
			get
			{
				return ResourceManager.GetString("SQLE01323", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01327
		{
			get
			{
				return ResourceManager.GetString("SQLE01327", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01328
		{
			get
			{
				return ResourceManager.GetString("SQLE01328", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01339
		{
			get
			{
				return ResourceManager.GetString("SQLE01339", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01391
		{
			get
			{
				return ResourceManager.GetString("SQLE01391", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01401
		{
			get
			{
				return ResourceManager.GetString("SQLE01401", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01403
		{
			get
			{
				return ResourceManager.GetString("SQLE01403", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01404
		{
			get
			{
				return ResourceManager.GetString("SQLE01404", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01420
		{
			get
			{
				return ResourceManager.GetString("SQLE01420", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01421
		{
			get
			{
				return ResourceManager.GetString("SQLE01421", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01422
		{
			get
			{
				return ResourceManager.GetString("SQLE01422", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01423
		{
			get
			{
				return ResourceManager.GetString("SQLE01423", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01424
		{
			get
			{
				return ResourceManager.GetString("SQLE01424", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01434
		{
			get
			{
				return ResourceManager.GetString("SQLE01434", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01468
		{
			get
			{
				return ResourceManager.GetString("SQLE01468", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01469
		{
			get
			{
				return ResourceManager.GetString("SQLE01469", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01470
		{
			get
			{
				return ResourceManager.GetString("SQLE01470", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01471
		{
			get
			{
				return ResourceManager.GetString("SQLE01471", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01472
		{
			get
			{
				return ResourceManager.GetString("SQLE01472", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01473
		{
			get
			{
				return ResourceManager.GetString("SQLE01473", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01476
		{
			get
			{
				return ResourceManager.GetString("SQLE01476", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01477
		{
			get
			{
				return ResourceManager.GetString("SQLE01477", DB2Strings.resourceCulture);
			}
		}
		
		/// <summary>
		/// The sequence jumps from SQLE01477 to SQLE01550. A number with no property here has no
		/// typed accessor in this block, so reading such a text needs a new property written in the
		/// same pattern.
		/// </summary>
		internal static string SQLE01550
		{
			get
			{
				return ResourceManager.GetString("SQLE01550", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01551
		{
			get
			{
				return ResourceManager.GetString("SQLE01551", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01552
		{
			get
			{
				return ResourceManager.GetString("SQLE01552", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01553
		{
			get
			{
				return ResourceManager.GetString("SQLE01553", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01560
		{
			get
			{
				return ResourceManager.GetString("SQLE01560", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01581
		{
			get
			{
				return ResourceManager.GetString("SQLE01581", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01582
		{
			get
			{
				return ResourceManager.GetString("SQLE01582", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01583
		{
			get
			{
				return ResourceManager.GetString("SQLE01583", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01584
		{
			get
			{
				return ResourceManager.GetString("SQLE01584", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01585
		{
			get
			{
				return ResourceManager.GetString("SQLE01585", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01590
		{
			get
			{
				return ResourceManager.GetString("SQLE01590", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01591
		{
			get
			{
				return ResourceManager.GetString("SQLE01591", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01592
		{
			get
			{
				return ResourceManager.GetString("SQLE01592", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01593
		{
			get
			{
				return ResourceManager.GetString("SQLE01593", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01595
		{
			get
			{
				return ResourceManager.GetString("SQLE01595", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01596
		{
			get
			{
				return ResourceManager.GetString("SQLE01596", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01612
		{
			get
			{
				return ResourceManager.GetString("SQLE01612", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01613
		{
			get
			{
				return ResourceManager.GetString("SQLE01613", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01614
		{
			get
			{
				return ResourceManager.GetString("SQLE01614", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01616
		{
			get
			{
				return ResourceManager.GetString("SQLE01616", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01617
		{
			get
			{
				return ResourceManager.GetString("SQLE01617", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01618
		{
			get
			{
				return ResourceManager.GetString("SQLE01618", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01619
		{
			get
			{
				return ResourceManager.GetString("SQLE01619", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01620
		{
			get
			{
				return ResourceManager.GetString("SQLE01620", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01621
		{
			get
			{
				return ResourceManager.GetString("SQLE01621", DB2Strings.resourceCulture);
			}
		}
		
		internal static string SQLE01622
		{
			get
			{
				return ResourceManager.GetString("SQLE01622", DB2Strings.resourceCulture);
			}
		}
		
		/// <summary>
		/// SQLE01749 is the highest key in this ascending sequence. The entries are sorted by
		/// number only so they are easy to find; their order has no effect on any lookup.
		/// </summary>
		internal static string SQLE01749
		{
			get
			{
				return ResourceManager.GetString("SQLE01749", DB2Strings.resourceCulture);
			}
		}
	}
}
