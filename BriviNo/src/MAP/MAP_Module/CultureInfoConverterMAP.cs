using System.ComponentModel;

namespace BriviNo.MAP.MAP_Module
{
	/// <summary>
	/// Offers only the cultures of the MAP languages.
	/// </summary>
	public class CultureInfoConverterMAP : CultureInfoConverter
	{
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(Languages.ValuesCultureInfo);
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
