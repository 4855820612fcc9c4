/*
 * Reads and writes objects of any type as XML with XmlSerializer, either to a file path or to a
 * MemoryStream. Both readers prohibit DTDs and set no resolver, so a document that carries a DTD
 * fails to load rather than pulling in outside content.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace ELDELIX
{
	public class XmlHelper
	{

		public XmlHelper ()
		{

		}


		public static T LoadXmlData<T>(string fileName)
		{
			// A missing file is not an error: the caller gets default(T), which is null for
			// reference types, and must check for it.
			T obj = default(T);
			if( !File.Exists( fileName ))
			{
				return obj;
			}

			XmlSerializer serializer = new XmlSerializer(typeof(T));
			TextReader tr = new StreamReader( fileName );
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			XmlReader reader = XmlReader.Create( tr, settings );
			try
			{
				obj = (T)serializer.Deserialize( reader );
			}
			finally
			{
				// Runs even when Deserialize throws on malformed XML, so the file handle is
				// released before the exception propagates.
				reader.Close();
				tr.Close();
			}
			
			return obj;
		}

		public static void SaveXmlData<T>(string fileName, T data)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			// StreamWriter on a path creates the file, or overwrites it if it already exists.
			TextWriter textWriter = new StreamWriter( fileName );
			serializer.Serialize(textWriter, data);
			textWriter.Close();
		}

		public static T LoadMemoryXmlData<T>(MemoryStream stream)
		{
			T obj = default(T);
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			// Rewinds first, so a stream just filled by SaveMemoryXmlData, whose position is left
			// at its end, can be read back directly.
			stream.Seek( 0 , SeekOrigin.Begin );
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			XmlReader reader = XmlReader.Create( stream, settings );
			obj = (T)serializer.Deserialize( reader );		
			return obj;
		}
		
		public static void SaveMemoryXmlData<T>(MemoryStream stream, T data)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			serializer.Serialize(stream, data);
		}


		public static bool Exists( string fileName )
		{
			return File.Exists(fileName);
		}


	}
}
