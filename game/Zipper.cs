/*
 * Extracts downloaded archives into persistent storage through ZipUtil. When a part count is
 * given, it first joins the split parts into one archive.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Zipper
{
	const int FILESIZE = 30 * 1024;

	public static void SliceZip(string name){

	}


	public static void Zip(string name){

	}

	/// <summary>
	/// Does nothing when the target folder exists: .../zip/foo.zip maps to .../foo.
	/// </summary>
	public static void UnZip(string path , int splitcnt = 0)
    {
        
        string p = path.Replace(".zip" , string.Empty).Replace("/zip" , string.Empty);

        if(Directory.Exists( p ))return;

        if( splitcnt == 0 ){
            ZipUtil.Unzip(path , Application.persistentDataPath );
        }else{
            
            string filename = Path.GetFileName(path).Replace(".zip" , string.Empty);
            string dirname = Path.GetDirectoryName(path);

            byte[] array_data = new byte[1];

            try{
            for(int i = 0 ; i < splitcnt ; i++){
                // Parts are base64 text files named _1 to _N.downloadfile, beside the archive.
                string split_file = string.Format( dirname + "/" + filename + "_{0}.downloadfile" , i+1  );
                byte[] data = Convert.FromBase64String(File.ReadAllText(split_file));
                int array_end = array_data.Length;
                // The first part replaces the buffer, and each later part is copied at the old
                // end. Example: parts of 10 and 6 bytes give 10 bytes, then 16 with the second
                // part at offset 10.
                Array.Resize(ref array_data, array_data.Length + data.Length);
                if(i == 0)
                    array_data = data;
                else
                    Array.Copy(data, 0, array_data , array_end , data.Length);
            }

            string zipPath = dirname + "/" + filename + ".zip";
            Debug.Log(zipPath);
            File.WriteAllBytes(zipPath, array_data);

            Debug.Log("Write Success");

                ZipUtil.Unzip(zipPath , Application.persistentDataPath );

                // Parts are deleted only after extraction returns. Any exception shows the error
                // and leaves the parts in place.
                for(int i = 0 ; i < splitcnt ; i++){
                    string split_file = string.Format( dirname + "/" + filename + "_{0}.downloadfile" , i+1  );
                    File.Delete(split_file);
                }
            }catch( Exception e ){
                DialogManager.instance.SetLabel( "OK" , "OK" , "OK");
                DialogManager.instance.ShowSubmitDialog(
                    "Failed UnZIP : This zip is broken." + System.Environment.NewLine +
                    e.ToString(), res => {} );
                return;
            }


            
            Debug.Log("Unzip Success");
        }

        


    }
}
