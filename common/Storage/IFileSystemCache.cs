/*
 * Byte-level file cache contract: check existence, read and write whole files.
 */
using System;

namespace common.Storage
{
	public interface IFileSystemCache
	{
		bool Exists(string filename);
		byte[] ReadBytes(String filename);
		void WriteBytes(String filename, byte[] bytes);
	}
}
