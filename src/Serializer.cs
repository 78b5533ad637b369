/*
 * Saves and loads an array of ISerializeData objects as one AES-encrypted binary file: an Int32
 * version followed by each object's data in array order. Saving writes to a temporary file, reads
 * it back so each object can Verify its part, and only then replaces the real file, so a failed
 * write leaves the previous save in place. Loading returns false when the file is missing or any
 * step throws, and reports the exception through ClientErrorToServer.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using UnityEngine;

public class Serializer
{
    /// <summary>
    /// The same key and iv serve both writing and reading; changing either one makes existing files
    /// unreadable.
    /// </summary>
    byte[] key = Convert.FromBase64String( "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=" );
    byte[] iv = Convert.FromBase64String( "AAAAAAAAAAAAAAAAAAAAAA==" );

    /// <summary>
    /// Reading and writing follow this array's order, so reordering it breaks files written
    /// earlier.
    /// </summary>
    public ISerializeData[] SerializeObjects { get; set; }

    public bool DeserializeFromBinaryFile( string path ){
        try {
            if( File.Exists( path ) ){
                using( var aesManaged = new AesManaged() ){
                    aesManaged.Padding = PaddingMode.Zeros;

                    using( var fs = new FileStream( path, FileMode.Open, FileAccess.Read ) ){
                        using( var decryptor = aesManaged.CreateDecryptor( key, iv ) ){
                            using( var cs = new CryptoStream( fs, decryptor, CryptoStreamMode.Read ) ){
                                using( var reader = new BinaryReader( cs ) ){
                                    // The stored version is passed to every object's Deserialize.
                                    int version = reader.ReadInt32();

                                    // A null array still counts as success once the version has
                                    // been read.
                                    if( SerializeObjects != null ){
                                        for( int i = 0; i < SerializeObjects.Length; i++ ){
                                            SerializeObjects[i].Deserialize( reader, version );
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }else{
                return false;
            }
        } catch( Exception e ) {
			string message = string.Format( "Serlializer.DeserializeFromBinaryFile failed. - {0}", e.ToString() );
			System.Diagnostics.StackTrace stack = new System.Diagnostics.StackTrace( true );
			ClientErrorToServer.Send( message, stack.ToString() );

            return false;
        }
        return true;
    }

    public void SerializeToBinaryFile( string path, int version ){
        // For example, progress.dat is first written as progress.dattmp.
        string tmpPath = path + "tmp";

        bool completed = false;

        using( var aesManaged = new AesManaged() ){
            using( var fs = new FileStream( tmpPath, FileMode.Create, FileAccess.Write ) ){
                using( var encryptor = aesManaged.CreateEncryptor( key, iv ) ){
                    using( var cs = new CryptoStream( fs, encryptor, CryptoStreamMode.Write ) ){
                        using( var w = new BinaryWriter( cs ) ){
                            w.Write( version );
                            // The write pass has no try/catch, so an exception from a writer
                            // reaches the caller and the real file is left untouched.
                            for( int i = 0; i < SerializeObjects.Length; i++ ){
                                SerializeObjects[i].Serialize( w );
                            }

                            fs.Flush();
                            completed = true;
                        }
                    }
                }
            }
        }

        if( completed ) {
            try {
				using( var aesManaged = new AesManaged() ){
                    aesManaged.Padding = PaddingMode.Zeros;

					using( var fs = new FileStream( tmpPath, FileMode.Open, FileAccess.Read ) ){
						using( var decryptor = aesManaged.CreateDecryptor( key, iv ) ){
							using( var cs = new CryptoStream( fs, decryptor, CryptoStreamMode.Read ) ){
								using( var reader = new BinaryReader( cs ) ){
									// The check re-reads the temporary file with a fresh
									// decryptor; a version mismatch or any object's failed Verify
									// blocks the replace.
									if( version == reader.ReadInt32() ){
										for( int i = 0; i < SerializeObjects.Length; i++ ){
                                            if (!SerializeObjects[i].Verify(reader, version))
                                                completed = false;
                                        }
                                        
                                    }
                                    else
                                        completed = false;
                                }
                            }
                        }
                    }
                }
            } catch( Exception e ) {
				string message = string.Format( "Serlializer.SerializeToBinaryFile failed. - {0}", e.ToString() );
				System.Diagnostics.StackTrace stack = new System.Diagnostics.StackTrace( true );
				ClientErrorToServer.Send( message, stack.ToString() );

                completed = false;
            }
        }

        if( completed ){
            // Deleted first because File.Move does not overwrite an existing file; File.Delete
            // does nothing when the path does not exist.
            File.Delete( path );
            File.Move( tmpPath, path );
        }
    }
}
