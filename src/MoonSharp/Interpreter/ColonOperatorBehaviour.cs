namespace MoonSharp.Interpreter
{
	/// <summary>
	/// An enumeration defining how the interpreter will work whenever a colon operator is encountered.
	/// </summary>
	public enum ColonOperatorBehaviour
	{
		/// <summary>
		/// This option strictly adheres to Lua specifications. When a colon operator is encountered the index is always a string and the results is treated as a function.
		/// </summary>
		TreatAsDot,

		/// <summary>
		/// This option adheres to Lua specifications when non-CLR userdata or tables are indexed by means of the colon operator. Interfaces and object indexed by reflection
		/// all differ from this, by allowing indexing with colon which is akin to the scheme used in C#, Java and other OO languages.
		/// </summary>
		TreatAsDotOnUserData,

		/// <summary>
		/// This option immediately treats the colon operator as the C#, Java or in general OO-languages counterpart.
		/// </summary>
		TreatAsColon
	}
}
