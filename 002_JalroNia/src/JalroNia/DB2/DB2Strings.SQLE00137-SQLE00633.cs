/*
 * Exposes a fixed set of string entries as static read-only properties of the partial DB2Strings
 * class, one property per key, running from SQLE00137 to SQLE00633. Each getter passes its own
 * name as a literal key, together with resourceCulture, to ResourceManager.GetString and returns
 * the result unchanged. No getter caches, trims or formats the value, so every read does a fresh
 * lookup. A change to resourceCulture between two reads therefore changes the text that later
 * reads return. The getters write nothing, share only ResourceManager and resourceCulture, and can
 * be read in any order.
 */
namespace JalroNia.DB2 {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class DB2Strings {

        /// <summary>
        /// The key is a plain string literal that repeats the property name by hand rather than
        /// using nameof. Renaming the property alone leaves the lookup unchanged but breaks any
        /// callers that use the old name. Editing only the literal points the property at a
        /// different stored entry while its name stays the same.
        /// </summary>
        internal static string SQLE00137 {
            get {
                // For example, reading SQLE00137 evaluates ResourceManager.GetString("SQLE00137",
                // resourceCulture) and hands back whatever text that lookup yields for the current
                // value of resourceCulture.
                return ResourceManager.GetString("SQLE00137", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys are five digits, zero-padded after the SQLE prefix, so the number 138 becomes
        /// "SQLE00138". Code that builds a key from a number must pad it the same way, because
        /// "SQLE138" would name a different entry.
        /// </summary>
        internal static string SQLE00138 {
            get {
                return ResourceManager.GetString("SQLE00138", resourceCulture);
            }
        }
        
        /// <summary>
        /// Numbering is not contiguous: no property for SQLE00139 to SQLE00141 is declared here.
        /// Those keys can be read only by calling ResourceManager.GetString with the literal key
        /// directly.
        /// </summary>
        internal static string SQLE00142 {
            get {
                return ResourceManager.GetString("SQLE00142", resourceCulture);
            }
        }
        
        /// <summary>
        /// The properties appear in ascending numeric order of their keys. Inserting new ones in
        /// sequence keeps the gaps easy to spot and keeps each key easy to find by its number.
        /// </summary>
        internal static string SQLE00150 {
            get {
                return ResourceManager.GetString("SQLE00150", resourceCulture);
            }
        }
        
        internal static string SQLE00151 {
            get {
                return ResourceManager.GetString("SQLE00151", resourceCulture);
            }
        }
        
        internal static string SQLE00152 {
            get {
                return ResourceManager.GetString("SQLE00152", resourceCulture);
            }
        }
        
        internal static string SQLE00153 {
            get {
                return ResourceManager.GetString("SQLE00153", resourceCulture);
            }
        }
        
        internal static string SQLE00155 {
            get {
                return ResourceManager.GetString("SQLE00155", resourceCulture);
            }
        }
        
        internal static string SQLE00156 {
            get {
                return ResourceManager.GetString("SQLE00156", resourceCulture);
            }
        }
        
        internal static string SQLE00157 {
            get {
                return ResourceManager.GetString("SQLE00157", resourceCulture);
            }
        }
        
        internal static string SQLE00158 {
            get {
                return ResourceManager.GetString("SQLE00158", resourceCulture);
            }
        }
        
        internal static string SQLE00159 {
            get {
                return ResourceManager.GetString("SQLE00159", resourceCulture);
            }
        }
        
        internal static string SQLE00160 {
            get {
                return ResourceManager.GetString("SQLE00160", resourceCulture);
            }
        }
        
        internal static string SQLE00161 {
            get {
                return ResourceManager.GetString("SQLE00161", resourceCulture);
            }
        }
        
        internal static string SQLE00170 {
            get {
                return ResourceManager.GetString("SQLE00170", resourceCulture);
            }
        }
        
        internal static string SQLE00171 {
            get {
                return ResourceManager.GetString("SQLE00171", resourceCulture);
            }
        }
        
        internal static string SQLE00172 {
            get {
                return ResourceManager.GetString("SQLE00172", resourceCulture);
            }
        }
        
        internal static string SQLE00176 {
            get {
                return ResourceManager.GetString("SQLE00176", resourceCulture);
            }
        }
        
        internal static string SQLE00180 {
            get {
                return ResourceManager.GetString("SQLE00180", resourceCulture);
            }
        }
        
        internal static string SQLE00181 {
            get {
                return ResourceManager.GetString("SQLE00181", resourceCulture);
            }
        }
        
        internal static string SQLE00182 {
            get {
                return ResourceManager.GetString("SQLE00182", resourceCulture);
            }
        }
        
        internal static string SQLE00183 {
            get {
                return ResourceManager.GetString("SQLE00183", resourceCulture);
            }
        }
        
        internal static string SQLE00187 {
            get {
                return ResourceManager.GetString("SQLE00187", resourceCulture);
            }
        }
        
        internal static string SQLE00190 {
            get {
                return ResourceManager.GetString("SQLE00190", resourceCulture);
            }
        }
        
        internal static string SQLE00191 {
            get {
                return ResourceManager.GetString("SQLE00191", resourceCulture);
            }
        }
        
        internal static string SQLE00193 {
            get {
                return ResourceManager.GetString("SQLE00193", resourceCulture);
            }
        }
        
        internal static string SQLE00197 {
            get {
                return ResourceManager.GetString("SQLE00197", resourceCulture);
            }
        }
        
        internal static string SQLE00198 {
            get {
                return ResourceManager.GetString("SQLE00198", resourceCulture);
            }
        }
        
        internal static string SQLE00199 {
            get {
                return ResourceManager.GetString("SQLE00199", resourceCulture);
            }
        }
        
        internal static string SQLE00203 {
            get {
                return ResourceManager.GetString("SQLE00203", resourceCulture);
            }
        }
        
        internal static string SQLE00204 {
            get {
                return ResourceManager.GetString("SQLE00204", resourceCulture);
            }
        }
        
        internal static string SQLE00205 {
            get {
                return ResourceManager.GetString("SQLE00205", resourceCulture);
            }
        }
        
        internal static string SQLE00206 {
            get {
                return ResourceManager.GetString("SQLE00206", resourceCulture);
            }
        }
        
        internal static string SQLE00207 {
            get {
                return ResourceManager.GetString("SQLE00207", resourceCulture);
            }
        }
        
        internal static string SQLE00208 {
            get {
                return ResourceManager.GetString("SQLE00208", resourceCulture);
            }
        }
        
        internal static string SQLE00212 {
            get {
                return ResourceManager.GetString("SQLE00212", resourceCulture);
            }
        }
        
        internal static string SQLE00214 {
            get {
                return ResourceManager.GetString("SQLE00214", resourceCulture);
            }
        }
        
        internal static string SQLE00216 {
            get {
                return ResourceManager.GetString("SQLE00216", resourceCulture);
            }
        }
        
        internal static string SQLE00219 {
            get {
                return ResourceManager.GetString("SQLE00219", resourceCulture);
            }
        }
        
        internal static string SQLE00220 {
            get {
                return ResourceManager.GetString("SQLE00220", resourceCulture);
            }
        }
        
        internal static string SQLE00222 {
            get {
                return ResourceManager.GetString("SQLE00222", resourceCulture);
            }
        }
        
        internal static string SQLE00224 {
            get {
                return ResourceManager.GetString("SQLE00224", resourceCulture);
            }
        }
        
        internal static string SQLE00225 {
            get {
                return ResourceManager.GetString("SQLE00225", resourceCulture);
            }
        }
        
        internal static string SQLE00227 {
            get {
                return ResourceManager.GetString("SQLE00227", resourceCulture);
            }
        }
        
        internal static string SQLE00228 {
            get {
                return ResourceManager.GetString("SQLE00228", resourceCulture);
            }
        }
        
        internal static string SQLE00242 {
            get {
                return ResourceManager.GetString("SQLE00242", resourceCulture);
            }
        }
        
        internal static string SQLE00243 {
            get {
                return ResourceManager.GetString("SQLE00243", resourceCulture);
            }
        }
        
        internal static string SQLE00244 {
            get {
                return ResourceManager.GetString("SQLE00244", resourceCulture);
            }
        }
        
        internal static string SQLE00257 {
            get {
                return ResourceManager.GetString("SQLE00257", resourceCulture);
            }
        }
        
        internal static string SQLE00258 {
            get {
                return ResourceManager.GetString("SQLE00258", resourceCulture);
            }
        }
        
        internal static string SQLE00259 {
            get {
                return ResourceManager.GetString("SQLE00259", resourceCulture);
            }
        }
        
        internal static string SQLE00260 {
            get {
                return ResourceManager.GetString("SQLE00260", resourceCulture);
            }
        }
        
        internal static string SQLE00262 {
            get {
                return ResourceManager.GetString("SQLE00262", resourceCulture);
            }
        }
        
        internal static string SQLE00263 {
            get {
                return ResourceManager.GetString("SQLE00263", resourceCulture);
            }
        }
        
        internal static string SQLE00264 {
            get {
                return ResourceManager.GetString("SQLE00264", resourceCulture);
            }
        }
        
        internal static string SQLE00265 {
            get {
                return ResourceManager.GetString("SQLE00265", resourceCulture);
            }
        }
        
        internal static string SQLE00266 {
            get {
                return ResourceManager.GetString("SQLE00266", resourceCulture);
            }
        }
        
        internal static string SQLE00268 {
            get {
                return ResourceManager.GetString("SQLE00268", resourceCulture);
            }
        }
        
        internal static string SQLE00269 {
            get {
                return ResourceManager.GetString("SQLE00269", resourceCulture);
            }
        }
        
        internal static string SQLE00270 {
            get {
                return ResourceManager.GetString("SQLE00270", resourceCulture);
            }
        }
        
        internal static string SQLE00271 {
            get {
                return ResourceManager.GetString("SQLE00271", resourceCulture);
            }
        }
        
        internal static string SQLE00276 {
            get {
                return ResourceManager.GetString("SQLE00276", resourceCulture);
            }
        }
        
        internal static string SQLE00279 {
            get {
                return ResourceManager.GetString("SQLE00279", resourceCulture);
            }
        }
        
        internal static string SQLE00281 {
            get {
                return ResourceManager.GetString("SQLE00281", resourceCulture);
            }
        }
        
        internal static string SQLE00282 {
            get {
                return ResourceManager.GetString("SQLE00282", resourceCulture);
            }
        }
        
        internal static string SQLE00283 {
            get {
                return ResourceManager.GetString("SQLE00283", resourceCulture);
            }
        }
        
        internal static string SQLE00284 {
            get {
                return ResourceManager.GetString("SQLE00284", resourceCulture);
            }
        }
        
        internal static string SQLE00285 {
            get {
                return ResourceManager.GetString("SQLE00285", resourceCulture);
            }
        }
        
        internal static string SQLE00286 {
            get {
                return ResourceManager.GetString("SQLE00286", resourceCulture);
            }
        }
        
        internal static string SQLE00287 {
            get {
                return ResourceManager.GetString("SQLE00287", resourceCulture);
            }
        }
        
        internal static string SQLE00288 {
            get {
                return ResourceManager.GetString("SQLE00288", resourceCulture);
            }
        }
        
        internal static string SQLE00289 {
            get {
                return ResourceManager.GetString("SQLE00289", resourceCulture);
            }
        }
        
        internal static string SQLE00290 {
            get {
                return ResourceManager.GetString("SQLE00290", resourceCulture);
            }
        }
        
        internal static string SQLE00291 {
            get {
                return ResourceManager.GetString("SQLE00291", resourceCulture);
            }
        }
        
        internal static string SQLE00292 {
            get {
                return ResourceManager.GetString("SQLE00292", resourceCulture);
            }
        }
        
        internal static string SQLE00293 {
            get {
                return ResourceManager.GetString("SQLE00293", resourceCulture);
            }
        }
        
        internal static string SQLE00294 {
            get {
                return ResourceManager.GetString("SQLE00294", resourceCulture);
            }
        }
        
        internal static string SQLE00295 {
            get {
                return ResourceManager.GetString("SQLE00295", resourceCulture);
            }
        }
        
        internal static string SQLE00296 {
            get {
                return ResourceManager.GetString("SQLE00296", resourceCulture);
            }
        }
        
        internal static string SQLE00297 {
            get {
                return ResourceManager.GetString("SQLE00297", resourceCulture);
            }
        }
        
        internal static string SQLE00298 {
            get {
                return ResourceManager.GetString("SQLE00298", resourceCulture);
            }
        }
        
        internal static string SQLE00299 {
            get {
                return ResourceManager.GetString("SQLE00299", resourceCulture);
            }
        }
        
        internal static string SQLE00301 {
            get {
                return ResourceManager.GetString("SQLE00301", resourceCulture);
            }
        }
        
        internal static string SQLE00302 {
            get {
                return ResourceManager.GetString("SQLE00302", resourceCulture);
            }
        }
        
        internal static string SQLE00303 {
            get {
                return ResourceManager.GetString("SQLE00303", resourceCulture);
            }
        }
        
        internal static string SQLE00304 {
            get {
                return ResourceManager.GetString("SQLE00304", resourceCulture);
            }
        }
        
        internal static string SQLE00305 {
            get {
                return ResourceManager.GetString("SQLE00305", resourceCulture);
            }
        }
        
        internal static string SQLE00309 {
            get {
                return ResourceManager.GetString("SQLE00309", resourceCulture);
            }
        }
        
        internal static string SQLE00311 {
            get {
                return ResourceManager.GetString("SQLE00311", resourceCulture);
            }
        }
        
        internal static string SQLE00312 {
            get {
                return ResourceManager.GetString("SQLE00312", resourceCulture);
            }
        }
        
        internal static string SQLE00313 {
            get {
                return ResourceManager.GetString("SQLE00313", resourceCulture);
            }
        }
        
        /// <summary>
        /// The sequence jumps from SQLE00313 to SQLE00332 here, so none of the eighteen keys in
        /// between has a property in this file.
        /// </summary>
        internal static string SQLE00332 {
            get {
                return ResourceManager.GetString("SQLE00332", resourceCulture);
            }
        }
        
        internal static string SQLE00334 {
            get {
                return ResourceManager.GetString("SQLE00334", resourceCulture);
            }
        }
        
        internal static string SQLE00336 {
            get {
                return ResourceManager.GetString("SQLE00336", resourceCulture);
            }
        }
        
        internal static string SQLE00338 {
            get {
                return ResourceManager.GetString("SQLE00338", resourceCulture);
            }
        }
        
        internal static string SQLE00340 {
            get {
                return ResourceManager.GetString("SQLE00340", resourceCulture);
            }
        }
        
        internal static string SQLE00341 {
            get {
                return ResourceManager.GetString("SQLE00341", resourceCulture);
            }
        }
        
        internal static string SQLE00342 {
            get {
                return ResourceManager.GetString("SQLE00342", resourceCulture);
            }
        }
        
        internal static string SQLE00343 {
            get {
                return ResourceManager.GetString("SQLE00343", resourceCulture);
            }
        }
        
        internal static string SQLE00344 {
            get {
                return ResourceManager.GetString("SQLE00344", resourceCulture);
            }
        }
        
        internal static string SQLE00345 {
            get {
                return ResourceManager.GetString("SQLE00345", resourceCulture);
            }
        }
        
        internal static string SQLE00346 {
            get {
                return ResourceManager.GetString("SQLE00346", resourceCulture);
            }
        }
        
        internal static string SQLE00348 {
            get {
                return ResourceManager.GetString("SQLE00348", resourceCulture);
            }
        }
        
        internal static string SQLE00349 {
            get {
                return ResourceManager.GetString("SQLE00349", resourceCulture);
            }
        }
        
        internal static string SQLE00350 {
            get {
                return ResourceManager.GetString("SQLE00350", resourceCulture);
            }
        }
        
        internal static string SQLE00351 {
            get {
                return ResourceManager.GetString("SQLE00351", resourceCulture);
            }
        }
        
        internal static string SQLE00352 {
            get {
                return ResourceManager.GetString("SQLE00352", resourceCulture);
            }
        }
        
        internal static string SQLE00355 {
            get {
                return ResourceManager.GetString("SQLE00355", resourceCulture);
            }
        }
        
        internal static string SQLE00357 {
            get {
                return ResourceManager.GetString("SQLE00357", resourceCulture);
            }
        }
        
        internal static string SQLE00358 {
            get {
                return ResourceManager.GetString("SQLE00358", resourceCulture);
            }
        }
        
        internal static string SQLE00359 {
            get {
                return ResourceManager.GetString("SQLE00359", resourceCulture);
            }
        }
        
        internal static string SQLE00368 {
            get {
                return ResourceManager.GetString("SQLE00368", resourceCulture);
            }
        }
        
        internal static string SQLE00370 {
            get {
                return ResourceManager.GetString("SQLE00370", resourceCulture);
            }
        }
        
        internal static string SQLE00372 {
            get {
                return ResourceManager.GetString("SQLE00372", resourceCulture);
            }
        }
        
        internal static string SQLE00373 {
            get {
                return ResourceManager.GetString("SQLE00373", resourceCulture);
            }
        }
        
        internal static string SQLE00374 {
            get {
                return ResourceManager.GetString("SQLE00374", resourceCulture);
            }
        }
        
        /// <summary>
        /// Another jump, from SQLE00374 to SQLE00388. A lookup by number must check that the
        /// property exists rather than assume every value in the range has one.
        /// </summary>
        internal static string SQLE00388 {
            get {
                return ResourceManager.GetString("SQLE00388", resourceCulture);
            }
        }
        
        internal static string SQLE00389 {
            get {
                return ResourceManager.GetString("SQLE00389", resourceCulture);
            }
        }
        
        internal static string SQLE00390 {
            get {
                return ResourceManager.GetString("SQLE00390", resourceCulture);
            }
        }
        
        internal static string SQLE00391 {
            get {
                return ResourceManager.GetString("SQLE00391", resourceCulture);
            }
        }
        
        internal static string SQLE00392 {
            get {
                return ResourceManager.GetString("SQLE00392", resourceCulture);
            }
        }
        
        internal static string SQLE00396 {
            get {
                return ResourceManager.GetString("SQLE00396", resourceCulture);
            }
        }
        
        internal static string SQLE00401 {
            get {
                return ResourceManager.GetString("SQLE00401", resourceCulture);
            }
        }
        
        internal static string SQLE00402 {
            get {
                return ResourceManager.GetString("SQLE00402", resourceCulture);
            }
        }
        
        internal static string SQLE00404 {
            get {
                return ResourceManager.GetString("SQLE00404", resourceCulture);
            }
        }
        
        internal static string SQLE00405 {
            get {
                return ResourceManager.GetString("SQLE00405", resourceCulture);
            }
        }
        
        internal static string SQLE00406 {
            get {
                return ResourceManager.GetString("SQLE00406", resourceCulture);
            }
        }
        
        internal static string SQLE00407 {
            get {
                return ResourceManager.GetString("SQLE00407", resourceCulture);
            }
        }
        
        internal static string SQLE00408 {
            get {
                return ResourceManager.GetString("SQLE00408", resourceCulture);
            }
        }
        
        internal static string SQLE00409 {
            get {
                return ResourceManager.GetString("SQLE00409", resourceCulture);
            }
        }
        
        internal static string SQLE00410 {
            get {
                return ResourceManager.GetString("SQLE00410", resourceCulture);
            }
        }
        
        internal static string SQLE00412 {
            get {
                return ResourceManager.GetString("SQLE00412", resourceCulture);
            }
        }
        
        internal static string SQLE00413 {
            get {
                return ResourceManager.GetString("SQLE00413", resourceCulture);
            }
        }
        
        internal static string SQLE00415 {
            get {
                return ResourceManager.GetString("SQLE00415", resourceCulture);
            }
        }
        
        internal static string SQLE00416 {
            get {
                return ResourceManager.GetString("SQLE00416", resourceCulture);
            }
        }
        
        internal static string SQLE00417 {
            get {
                return ResourceManager.GetString("SQLE00417", resourceCulture);
            }
        }
        
        internal static string SQLE00418 {
            get {
                return ResourceManager.GetString("SQLE00418", resourceCulture);
            }
        }
        
        internal static string SQLE00419 {
            get {
                return ResourceManager.GetString("SQLE00419", resourceCulture);
            }
        }
        
        internal static string SQLE00420 {
            get {
                return ResourceManager.GetString("SQLE00420", resourceCulture);
            }
        }
        
        internal static string SQLE00421 {
            get {
                return ResourceManager.GetString("SQLE00421", resourceCulture);
            }
        }
        
        internal static string SQLE00423 {
            get {
                return ResourceManager.GetString("SQLE00423", resourceCulture);
            }
        }
        
        internal static string SQLE00426 {
            get {
                return ResourceManager.GetString("SQLE00426", resourceCulture);
            }
        }
        
        internal static string SQLE00427 {
            get {
                return ResourceManager.GetString("SQLE00427", resourceCulture);
            }
        }
        
        internal static string SQLE00428 {
            get {
                return ResourceManager.GetString("SQLE00428", resourceCulture);
            }
        }
        
        internal static string SQLE00429 {
            get {
                return ResourceManager.GetString("SQLE00429", resourceCulture);
            }
        }
        
        internal static string SQLE00430 {
            get {
                return ResourceManager.GetString("SQLE00430", resourceCulture);
            }
        }
        
        internal static string SQLE00431 {
            get {
                return ResourceManager.GetString("SQLE00431", resourceCulture);
            }
        }
        
        internal static string SQLE00432 {
            get {
                return ResourceManager.GetString("SQLE00432", resourceCulture);
            }
        }
        
        internal static string SQLE00433 {
            get {
                return ResourceManager.GetString("SQLE00433", resourceCulture);
            }
        }
        
        internal static string SQLE00435 {
            get {
                return ResourceManager.GetString("SQLE00435", resourceCulture);
            }
        }
        
        internal static string SQLE00436 {
            get {
                return ResourceManager.GetString("SQLE00436", resourceCulture);
            }
        }
        
        internal static string SQLE00438 {
            get {
                return ResourceManager.GetString("SQLE00438", resourceCulture);
            }
        }
        
        internal static string SQLE00439 {
            get {
                return ResourceManager.GetString("SQLE00439", resourceCulture);
            }
        }
        
        internal static string SQLE00440 {
            get {
                return ResourceManager.GetString("SQLE00440", resourceCulture);
            }
        }
        
        internal static string SQLE00441 {
            get {
                return ResourceManager.GetString("SQLE00441", resourceCulture);
            }
        }
        
        internal static string SQLE00442 {
            get {
                return ResourceManager.GetString("SQLE00442", resourceCulture);
            }
        }
        
        internal static string SQLE00443 {
            get {
                return ResourceManager.GetString("SQLE00443", resourceCulture);
            }
        }
        
        internal static string SQLE00444 {
            get {
                return ResourceManager.GetString("SQLE00444", resourceCulture);
            }
        }
        
        internal static string SQLE00448 {
            get {
                return ResourceManager.GetString("SQLE00448", resourceCulture);
            }
        }
        
        internal static string SQLE00449 {
            get {
                return ResourceManager.GetString("SQLE00449", resourceCulture);
            }
        }
        
        internal static string SQLE00450 {
            get {
                return ResourceManager.GetString("SQLE00450", resourceCulture);
            }
        }
        
        internal static string SQLE00451 {
            get {
                return ResourceManager.GetString("SQLE00451", resourceCulture);
            }
        }
        
        internal static string SQLE00452 {
            get {
                return ResourceManager.GetString("SQLE00452", resourceCulture);
            }
        }
        
        internal static string SQLE00453 {
            get {
                return ResourceManager.GetString("SQLE00453", resourceCulture);
            }
        }
        
        internal static string SQLE00454 {
            get {
                return ResourceManager.GetString("SQLE00454", resourceCulture);
            }
        }
        
        internal static string SQLE00455 {
            get {
                return ResourceManager.GetString("SQLE00455", resourceCulture);
            }
        }
        
        internal static string SQLE00456 {
            get {
                return ResourceManager.GetString("SQLE00456", resourceCulture);
            }
        }
        
        internal static string SQLE00457 {
            get {
                return ResourceManager.GetString("SQLE00457", resourceCulture);
            }
        }
        
        internal static string SQLE00458 {
            get {
                return ResourceManager.GetString("SQLE00458", resourceCulture);
            }
        }
        
        /// <summary>
        /// SQLE00459 and SQLE00460 have no property, so the sequence continues at SQLE00461.
        /// </summary>
        internal static string SQLE00461 {
            get {
                return ResourceManager.GetString("SQLE00461", resourceCulture);
            }
        }
        
        internal static string SQLE00463 {
            get {
                return ResourceManager.GetString("SQLE00463", resourceCulture);
            }
        }
        
        internal static string SQLE00465 {
            get {
                return ResourceManager.GetString("SQLE00465", resourceCulture);
            }
        }
        
        internal static string SQLE00469 {
            get {
                return ResourceManager.GetString("SQLE00469", resourceCulture);
            }
        }
        
        internal static string SQLE00470 {
            get {
                return ResourceManager.GetString("SQLE00470", resourceCulture);
            }
        }
        
        internal static string SQLE00471 {
            get {
                return ResourceManager.GetString("SQLE00471", resourceCulture);
            }
        }
        
        internal static string SQLE00472 {
            get {
                return ResourceManager.GetString("SQLE00472", resourceCulture);
            }
        }
        
        internal static string SQLE00473 {
            get {
                return ResourceManager.GetString("SQLE00473", resourceCulture);
            }
        }
        
        internal static string SQLE00475 {
            get {
                return ResourceManager.GetString("SQLE00475", resourceCulture);
            }
        }
        
        internal static string SQLE00476 {
            get {
                return ResourceManager.GetString("SQLE00476", resourceCulture);
            }
        }
        
        internal static string SQLE00478 {
            get {
                return ResourceManager.GetString("SQLE00478", resourceCulture);
            }
        }
        
        internal static string SQLE00480 {
            get {
                return ResourceManager.GetString("SQLE00480", resourceCulture);
            }
        }
        
        internal static string SQLE00481 {
            get {
                return ResourceManager.GetString("SQLE00481", resourceCulture);
            }
        }
        
        internal static string SQLE00483 {
            get {
                return ResourceManager.GetString("SQLE00483", resourceCulture);
            }
        }
        
        internal static string SQLE00486 {
            get {
                return ResourceManager.GetString("SQLE00486", resourceCulture);
            }
        }
        
        internal static string SQLE00487 {
            get {
                return ResourceManager.GetString("SQLE00487", resourceCulture);
            }
        }
        
        internal static string SQLE00489 {
            get {
                return ResourceManager.GetString("SQLE00489", resourceCulture);
            }
        }
        
        internal static string SQLE00490 {
            get {
                return ResourceManager.GetString("SQLE00490", resourceCulture);
            }
        }
        
        internal static string SQLE00491 {
            get {
                return ResourceManager.GetString("SQLE00491", resourceCulture);
            }
        }
        
        internal static string SQLE00492 {
            get {
                return ResourceManager.GetString("SQLE00492", resourceCulture);
            }
        }
        
        internal static string SQLE00493 {
            get {
                return ResourceManager.GetString("SQLE00493", resourceCulture);
            }
        }
        
        internal static string SQLE00495 {
            get {
                return ResourceManager.GetString("SQLE00495", resourceCulture);
            }
        }
        
        internal static string SQLE00499 {
            get {
                return ResourceManager.GetString("SQLE00499", resourceCulture);
            }
        }
        
        internal static string SQLE00501 {
            get {
                return ResourceManager.GetString("SQLE00501", resourceCulture);
            }
        }
        
        internal static string SQLE00502 {
            get {
                return ResourceManager.GetString("SQLE00502", resourceCulture);
            }
        }
        
        internal static string SQLE00503 {
            get {
                return ResourceManager.GetString("SQLE00503", resourceCulture);
            }
        }
        
        internal static string SQLE00504 {
            get {
                return ResourceManager.GetString("SQLE00504", resourceCulture);
            }
        }
        
        internal static string SQLE00507 {
            get {
                return ResourceManager.GetString("SQLE00507", resourceCulture);
            }
        }
        
        internal static string SQLE00508 {
            get {
                return ResourceManager.GetString("SQLE00508", resourceCulture);
            }
        }
        
        internal static string SQLE00509 {
            get {
                return ResourceManager.GetString("SQLE00509", resourceCulture);
            }
        }
        
        internal static string SQLE00510 {
            get {
                return ResourceManager.GetString("SQLE00510", resourceCulture);
            }
        }
        
        internal static string SQLE00511 {
            get {
                return ResourceManager.GetString("SQLE00511", resourceCulture);
            }
        }
        
        internal static string SQLE00514 {
            get {
                return ResourceManager.GetString("SQLE00514", resourceCulture);
            }
        }
        
        internal static string SQLE00516 {
            get {
                return ResourceManager.GetString("SQLE00516", resourceCulture);
            }
        }
        
        internal static string SQLE00517 {
            get {
                return ResourceManager.GetString("SQLE00517", resourceCulture);
            }
        }
        
        internal static string SQLE00518 {
            get {
                return ResourceManager.GetString("SQLE00518", resourceCulture);
            }
        }
        
        internal static string SQLE00519 {
            get {
                return ResourceManager.GetString("SQLE00519", resourceCulture);
            }
        }
        
        internal static string SQLE00525 {
            get {
                return ResourceManager.GetString("SQLE00525", resourceCulture);
            }
        }
        
        internal static string SQLE00526 {
            get {
                return ResourceManager.GetString("SQLE00526", resourceCulture);
            }
        }
        
        internal static string SQLE00528 {
            get {
                return ResourceManager.GetString("SQLE00528", resourceCulture);
            }
        }
        
        internal static string SQLE00530 {
            get {
                return ResourceManager.GetString("SQLE00530", resourceCulture);
            }
        }
        
        internal static string SQLE00531 {
            get {
                return ResourceManager.GetString("SQLE00531", resourceCulture);
            }
        }
        
        internal static string SQLE00532 {
            get {
                return ResourceManager.GetString("SQLE00532", resourceCulture);
            }
        }
        
        internal static string SQLE00533 {
            get {
                return ResourceManager.GetString("SQLE00533", resourceCulture);
            }
        }
        
        internal static string SQLE00534 {
            get {
                return ResourceManager.GetString("SQLE00534", resourceCulture);
            }
        }
        
        internal static string SQLE00535 {
            get {
                return ResourceManager.GetString("SQLE00535", resourceCulture);
            }
        }
        
        internal static string SQLE00536 {
            get {
                return ResourceManager.GetString("SQLE00536", resourceCulture);
            }
        }
        
        internal static string SQLE00537 {
            get {
                return ResourceManager.GetString("SQLE00537", resourceCulture);
            }
        }
        
        internal static string SQLE00538 {
            get {
                return ResourceManager.GetString("SQLE00538", resourceCulture);
            }
        }
        
        internal static string SQLE00539 {
            get {
                return ResourceManager.GetString("SQLE00539", resourceCulture);
            }
        }
        
        internal static string SQLE00540 {
            get {
                return ResourceManager.GetString("SQLE00540", resourceCulture);
            }
        }
        
        internal static string SQLE00542 {
            get {
                return ResourceManager.GetString("SQLE00542", resourceCulture);
            }
        }
        
        internal static string SQLE00543 {
            get {
                return ResourceManager.GetString("SQLE00543", resourceCulture);
            }
        }
        
        internal static string SQLE00544 {
            get {
                return ResourceManager.GetString("SQLE00544", resourceCulture);
            }
        }
        
        internal static string SQLE00545 {
            get {
                return ResourceManager.GetString("SQLE00545", resourceCulture);
            }
        }
        
        internal static string SQLE00546 {
            get {
                return ResourceManager.GetString("SQLE00546", resourceCulture);
            }
        }
        
        internal static string SQLE00548 {
            get {
                return ResourceManager.GetString("SQLE00548", resourceCulture);
            }
        }
        
        internal static string SQLE00549 {
            get {
                return ResourceManager.GetString("SQLE00549", resourceCulture);
            }
        }
        
        internal static string SQLE00551 {
            get {
                return ResourceManager.GetString("SQLE00551", resourceCulture);
            }
        }
        
        internal static string SQLE00552 {
            get {
                return ResourceManager.GetString("SQLE00552", resourceCulture);
            }
        }
        
        internal static string SQLE00553 {
            get {
                return ResourceManager.GetString("SQLE00553", resourceCulture);
            }
        }
        
        internal static string SQLE00554 {
            get {
                return ResourceManager.GetString("SQLE00554", resourceCulture);
            }
        }
        
        internal static string SQLE00555 {
            get {
                return ResourceManager.GetString("SQLE00555", resourceCulture);
            }
        }
        
        internal static string SQLE00556 {
            get {
                return ResourceManager.GetString("SQLE00556", resourceCulture);
            }
        }
        
        internal static string SQLE00557 {
            get {
                return ResourceManager.GetString("SQLE00557", resourceCulture);
            }
        }
        
        internal static string SQLE00558 {
            get {
                return ResourceManager.GetString("SQLE00558", resourceCulture);
            }
        }
        
        internal static string SQLE00562 {
            get {
                return ResourceManager.GetString("SQLE00562", resourceCulture);
            }
        }
        
        internal static string SQLE00567 {
            get {
                return ResourceManager.GetString("SQLE00567", resourceCulture);
            }
        }
        
        internal static string SQLE00569 {
            get {
                return ResourceManager.GetString("SQLE00569", resourceCulture);
            }
        }
        
        internal static string SQLE00572 {
            get {
                return ResourceManager.GetString("SQLE00572", resourceCulture);
            }
        }
        
        internal static string SQLE00573 {
            get {
                return ResourceManager.GetString("SQLE00573", resourceCulture);
            }
        }
        
        internal static string SQLE00574 {
            get {
                return ResourceManager.GetString("SQLE00574", resourceCulture);
            }
        }
        
        internal static string SQLE00575 {
            get {
                return ResourceManager.GetString("SQLE00575", resourceCulture);
            }
        }
        
        internal static string SQLE00576 {
            get {
                return ResourceManager.GetString("SQLE00576", resourceCulture);
            }
        }
        
        internal static string SQLE00577 {
            get {
                return ResourceManager.GetString("SQLE00577", resourceCulture);
            }
        }
        
        internal static string SQLE00579 {
            get {
                return ResourceManager.GetString("SQLE00579", resourceCulture);
            }
        }
        
        internal static string SQLE00580 {
            get {
                return ResourceManager.GetString("SQLE00580", resourceCulture);
            }
        }
        
        internal static string SQLE00581 {
            get {
                return ResourceManager.GetString("SQLE00581", resourceCulture);
            }
        }
        
        internal static string SQLE00582 {
            get {
                return ResourceManager.GetString("SQLE00582", resourceCulture);
            }
        }
        
        internal static string SQLE00583 {
            get {
                return ResourceManager.GetString("SQLE00583", resourceCulture);
            }
        }
        
        internal static string SQLE00584 {
            get {
                return ResourceManager.GetString("SQLE00584", resourceCulture);
            }
        }
        
        internal static string SQLE00585 {
            get {
                return ResourceManager.GetString("SQLE00585", resourceCulture);
            }
        }
        
        internal static string SQLE00586 {
            get {
                return ResourceManager.GetString("SQLE00586", resourceCulture);
            }
        }
        
        internal static string SQLE00590 {
            get {
                return ResourceManager.GetString("SQLE00590", resourceCulture);
            }
        }
        
        /// <summary>
        /// The sequence steps from SQLE00590 to SQLE00597 and then to SQLE00600, so keys SQLE00591
        /// to SQLE00596 and SQLE00598 to SQLE00599 have no accessor here.
        /// </summary>
        internal static string SQLE00597 {
            get {
                return ResourceManager.GetString("SQLE00597", resourceCulture);
            }
        }
        
        internal static string SQLE00600 {
            get {
                return ResourceManager.GetString("SQLE00600", resourceCulture);
            }
        }
        
        internal static string SQLE00601 {
            get {
                return ResourceManager.GetString("SQLE00601", resourceCulture);
            }
        }
        
        internal static string SQLE00602 {
            get {
                return ResourceManager.GetString("SQLE00602", resourceCulture);
            }
        }
        
        internal static string SQLE00603 {
            get {
                return ResourceManager.GetString("SQLE00603", resourceCulture);
            }
        }
        
        internal static string SQLE00604 {
            get {
                return ResourceManager.GetString("SQLE00604", resourceCulture);
            }
        }
        
        internal static string SQLE00606 {
            get {
                return ResourceManager.GetString("SQLE00606", resourceCulture);
            }
        }
        
        internal static string SQLE00607 {
            get {
                return ResourceManager.GetString("SQLE00607", resourceCulture);
            }
        }
        
        internal static string SQLE00612 {
            get {
                return ResourceManager.GetString("SQLE00612", resourceCulture);
            }
        }
        
        internal static string SQLE00613 {
            get {
                return ResourceManager.GetString("SQLE00613", resourceCulture);
            }
        }
        
        internal static string SQLE00614 {
            get {
                return ResourceManager.GetString("SQLE00614", resourceCulture);
            }
        }
        
        internal static string SQLE00615 {
            get {
                return ResourceManager.GetString("SQLE00615", resourceCulture);
            }
        }
        
        internal static string SQLE00620 {
            get {
                return ResourceManager.GetString("SQLE00620", resourceCulture);
            }
        }
        
        internal static string SQLE00622 {
            get {
                return ResourceManager.GetString("SQLE00622", resourceCulture);
            }
        }
        
        internal static string SQLE00623 {
            get {
                return ResourceManager.GetString("SQLE00623", resourceCulture);
            }
        }
        
        internal static string SQLE00624 {
            get {
                return ResourceManager.GetString("SQLE00624", resourceCulture);
            }
        }
        
        internal static string SQLE00628 {
            get {
                return ResourceManager.GetString("SQLE00628", resourceCulture);
            }
        }
        
        internal static string SQLE00629 {
            get {
                return ResourceManager.GetString("SQLE00629", resourceCulture);
            }
        }
        
        internal static string SQLE00631 {
            get {
                return ResourceManager.GetString("SQLE00631", resourceCulture);
            }
        }
        
        internal static string SQLE00632 {
            get {
                return ResourceManager.GetString("SQLE00632", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the highest key declared here. A property for a key above SQLE00633 would break
        /// the ascending range that the file name describes, so it belongs in a separately named
        /// range rather than being appended after this one.
        /// </summary>
        internal static string SQLE00633 {
            get {
                return ResourceManager.GetString("SQLE00633", resourceCulture);
            }
        }
    }
}
