/*
 * A serializable list of Translation entries, marked for XML serializer inclusion.
 */
using System;
using System.Collections.Generic;
using welnodor;
using DentalConfig;

namespace WorkParamConfigToolWPF.Utils
{
	[Serializable]
	[GenerateXmlSerializerInclude]
	public class TranslationList : List<Translation>
	{

	}

}
