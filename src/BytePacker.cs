using System.IO;

/// <summary>
/// A flat binary stream for saved levels: values are read back in the order and with the types
/// they were written, with no tags in between.
/// </summary>
public class BytePacker
{
	private MemoryStream stream;
	private BinaryWriter writer;
	private BinaryReader reader;

	public BytePacker()
	{
		stream = new MemoryStream();
		writer = new BinaryWriter(stream);
	}

	public BytePacker(byte[] bytes)
	{
		stream = new MemoryStream(bytes, false);
		reader = new BinaryReader(stream);
	}

	public void Write(int value)
	{
		writer.Write(value);
	}

	public void Write(float value)
	{
		writer.Write(value);
	}

	public void Write(string value)
	{
		writer.Write(value);
	}

	public int ReadInt32()
	{
		return reader.ReadInt32();
	}

	public float ReadSingle()
	{
		return reader.ReadSingle();
	}

	public string ReadString()
	{
		return reader.ReadString();
	}

	public byte[] ToArray()
	{
		writer.Flush();
		return stream.ToArray();
	}
}
