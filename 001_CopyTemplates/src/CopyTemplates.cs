/*
 * Installs or removes code templates for one language and item type, driven entirely by
 * command-line arguments. Main first rebuilds the source and output directories, which may arrive
 * split across several arguments, and then picks an action from strGenerateFlag. With "0" it
 * copies every file from the source template folder into the output template folder and its Cache
 * twin. With "1" it deletes either a fixed set of item zip files or the whole project template
 * folder. Every file-system failure is caught and silently ignored, so the process ends normally
 * either way.
 */
using System;

namespace CopyTemplates
{
	class CopyTemplates
	{
		static void Main(string[] args)
		{
			string strOutputDirectory="";
			string strProductName="QuaveRio";
			int nTemplateDepth=0;

			string strSourceDir="";
			string strFullLanguage="";
			string strItemType="";
			string strGenerateFlag="";
			string strAssemblyDir="";
			string strCacheFlag="";

			// With more than seven arguments, the source path is every argument before the first
			// one that equals "CSharp" or "VisualBasic". The four arguments after that marker are
			// the flags and assembly directory, and all remaining arguments form the output path.
			if (args.Length>7)	//arg count greater than 7 means there was a space in the path to the assembly or the template files
			{
				int nArgCount=0;		//argument count

				//Have to loop through the parameters and put the arg[s] back into
				//a single string.
				for (;nArgCount!=args.Length;nArgCount++)
				{
					if ((String.Compare(args[nArgCount],"CSharp")==0) || (String.Compare(args[nArgCount],"VisualBasic")==0))
					{
						strFullLanguage=args[nArgCount];
						strGenerateFlag=args[nArgCount+1];
						strItemType=args[nArgCount+2];
						//Increase arg count by 5 to skip past the "CSharp/VisualBasic strGenerateFlag strItemType strAssemblyDir and strCacheFlag"
						strAssemblyDir=args[nArgCount+3];
						strCacheFlag=args[nArgCount+4];
						break;
					}
					else
					{
						// The pieces are joined with a space, which puts back the spaces that
						// split the path into several arguments.
						strSourceDir=strSourceDir + args[nArgCount] + " ";
					}
				}
				// Drops the first and last two characters, then appends a backslash. For example,
				// pieces `"C:\My` and `Dir"` join to `"C:\My Dir" `, which becomes `C:\My Dir\`.
				strSourceDir=strSourceDir.Substring(1);
				int length=strSourceDir.Length-2;
				strSourceDir=strSourceDir.Remove(length) + "\\";
				// Moves past the language marker and the four values read after it, so the next
				// loop starts at the first piece of the output path.
				nArgCount += 5;

				//Have to loop through the parameters and put the arg[s] back into
				//a single string.
				for (;nArgCount!=args.Length;nArgCount++)
				{
					strOutputDirectory=strOutputDirectory + args[nArgCount] + " ";
				}
				// Same trimming as for the source path, so the output path also ends in exactly
				// one backslash.
				strOutputDirectory=strOutputDirectory.Substring(1);
				length=strOutputDirectory.Length-2;
				strOutputDirectory=strOutputDirectory.Remove(length) + "\\";
			}
			else
			{
				strSourceDir=args[0];
				strFullLanguage=args[1];
				strGenerateFlag=args[2];
				strItemType=args[3];
				strAssemblyDir=args[4];
				strCacheFlag=args[5];
				strOutputDirectory=args[6];
			}

			string strInputFiles;
			string strOutputFile;
			string[] fileArray ; 

			// Source folder layout: tools\templates\<ItemType>Templates\<Language> under the
			// source directory.
			strInputFiles=strSourceDir  + "tools\\" + "templates\\" + strItemType + "Templates\\" + strFullLanguage;
			if (args.Length>=7)
			{
				strOutputFile=strOutputDirectory;
				// Used below as Substring(0, nTemplateDepth-1) to drop the trailing backslash. For
				// example, `D:\Out\` becomes `D:\Out`.
				nTemplateDepth=strOutputFile.Length;
				if (strGenerateFlag.Equals("0"))	//If this is a fresh install
				{
					bool bActionPermitted=true;
					//Create the output directory if it doesn't exist
					String strOutputDir=strOutputFile.Substring(0,nTemplateDepth-1) + "\\" + strItemType + "Templates\\" + strFullLanguage;
					// Every directory created and every index file copied into strOutputDir is
					// repeated under this parallel TemplatesCache tree.
					String strOutputDirCache=strOutputFile.Substring(0,nTemplateDepth-1) + "\\" + strItemType + "TemplatesCache\\" + strFullLanguage;
					// Only project templates get the product-named folder and its 1033 subfolder
					// created here. Other item types copy into strOutputDir\1033 as it already
					// stands.
					if (String.Compare(strItemType,"Project")==0)
					{
						if (!System.IO.Directory.Exists(strOutputDir+ "\\" + strProductName))
						{
							try
							{
								System.IO.Directory.CreateDirectory(strOutputDir + "\\" + strProductName);
								System.IO.Directory.CreateDirectory(strOutputDirCache + "\\" + strProductName);
								bActionPermitted=true;
							}
							catch (System.Exception e)
							{
								// A failure here leaves bActionPermitted false. The 1033 folders
								// are then not attempted and no files are copied.
								bActionPermitted=false;
							}
						}
						else
						{
							bActionPermitted=true;
						}
						if (!System.IO.Directory.Exists(strOutputDir + "\\" + strProductName + "\\1033"))
						{
							if (bActionPermitted==true)
							{
								try
								{
									System.IO.Directory.CreateDirectory(strOutputDir + "\\" + strProductName + "\\1033");
									System.IO.Directory.CreateDirectory(strOutputDirCache + "\\" + strProductName + "\\1033");
									bActionPermitted=true;
								}
								catch (System.Exception e)
								{
									bActionPermitted=false;
								}
							}
						}
						else
						{
							bActionPermitted=true;
						}

					}
					if (bActionPermitted==true)
					{
						try
						{
							fileArray=System.IO.Directory.GetFiles(strInputFiles);
							string strFolderName="";
							String strVstInputFile=strOutputDir + "\\" + strProductName + "\\1033\\Templateindex.vstdir";
							String strVstInputFileCache=strOutputDirCache + "\\" + strProductName + "\\1033\\Templateindex.vstdir";
							String strVstOutputFile=strInputFiles + "\\Templateindex.vstdir";
							for (int i=0 ; i<fileArray.Length ; i++)
							{
								String strFile=fileArray[i];
								if (String.Compare(strItemType,"Project")==0)
								{
									// Project files go under the product folder, while other item
									// types go directly under the language folder's 1033
									// directory.
									strFolderName=strOutputDir + "\\" + strProductName + "\\1033\\" + System.IO.Path.GetFileName(strFile);
								}
								else
								{
									strFolderName=strOutputDir + "\\1033\\" + System.IO.Path.GetFileName(strFile);
								}
								// Every file except the index is copied over any existing file.
								// The index goes one level up, into the product folder of both the
								// template and cache trees, and is not copied into 1033.
								if (!System.IO.Path.GetFileName(strFile).Equals("Templateindex.vstdir"))	//If we're not looking at the main Templateindex.vstdir file
								{
									System.IO.File.Copy(strFile,strFolderName,true);
								}
								else
								{
									//Same but for the main Templateindex.vstdir file
									String strTemplateIndexInput=strOutputDir + "\\" + strProductName + "\\Templateindex.vstdir";
									System.IO.File.Copy(strVstOutputFile,strTemplateIndexInput,true);
									strTemplateIndexInput=strOutputDirCache + "\\" + strProductName + "\\Templateindex.vstdir";
									System.IO.File.Copy(strVstOutputFile,strTemplateIndexInput,true);
								}
							}
							// Removes any Templateindex.vstdir found in the 1033 folder, in both
							// trees. This holds whether it was left by an earlier install or
							// copied there by the loop.
							if (System.IO.File.Exists(strVstInputFile))
							{
								System.IO.File.Delete(strVstInputFile);
								System.IO.File.Delete(strVstInputFileCache);
							}
						}
						catch(System.Exception errorExp) 
						{
						}
					}
				}
				else if (strGenerateFlag.Equals("1"))
				{
					//user  wants to remove the templates
					if (String.Compare(strItemType,"Item")==0)
					{
						try
						{
							String strTemplateType="ItemTemplates";
							String strOutputRootDirectory ;
							String strOutputTemplateDirectory ;
							strOutputRootDirectory = strOutputFile.Substring(0,nTemplateDepth-1)+"\\";
							strOutputTemplateDirectory = strOutputRootDirectory + strTemplateType + "\\" + strFullLanguage;
							String strOutputAllFilePathName;
							strOutputAllFilePathName=strOutputTemplateDirectory + "\\1033\\Progress TalraRa  DB2 Class.zip";
							if (System.IO.File.Exists(strOutputAllFilePathName))
							{
								// Attributes are reset to Normal before deleting, so a read-only
								// file does not make Delete throw.
								System.IO.File.SetAttributes(strOutputAllFilePathName,System.IO.FileAttributes.Normal);
								System.IO.File.Delete(strOutputAllFilePathName);
							}

							strOutputAllFilePathName=strOutputTemplateDirectory + "\\1033\\Progress TalraRa  Oracle Class.zip";
							if (System.IO.File.Exists(strOutputAllFilePathName))
							{
								System.IO.File.SetAttributes(strOutputAllFilePathName,System.IO.FileAttributes.Normal);
								System.IO.File.Delete(strOutputAllFilePathName);
							}

							strOutputAllFilePathName=strOutputTemplateDirectory + "\\1033\\Progress TalraRa  SQL Server Class.zip";
							if (System.IO.File.Exists(strOutputAllFilePathName))
							{
								System.IO.File.SetAttributes(strOutputAllFilePathName,System.IO.FileAttributes.Normal);
								System.IO.File.Delete(strOutputAllFilePathName);
							}
						
							strOutputAllFilePathName=strOutputTemplateDirectory + "\\1033\\Progress TalraRa  Sybase Class.zip";
							if (System.IO.File.Exists(strOutputAllFilePathName))
							{
								System.IO.File.SetAttributes(strOutputAllFilePathName,System.IO.FileAttributes.Normal);
								System.IO.File.Delete(strOutputAllFilePathName);
							}
						
							strOutputAllFilePathName=strOutputTemplateDirectory + "\\1033\\Progress TalraRa  Generic Provider Class.zip";
							if (System.IO.File.Exists(strOutputAllFilePathName))
							{
								System.IO.File.SetAttributes(strOutputAllFilePathName,System.IO.FileAttributes.Normal);
								System.IO.File.Delete(strOutputAllFilePathName);
							}
						}
						catch (System.Exception errorExp) 
						{
						}
					}
					else
					{
						// Every item type other than "Item" takes this branch and removes the
						// product's project template folder.
						try
						{
							//just delete the whole directory
							String strTemplateType="ProjectTemplates";
							String strOutputRootDirectory ;
							String strOutputTemplateDirectory ;
							strOutputRootDirectory = strOutputFile.Substring(0,nTemplateDepth-1)+ "\\";
							strOutputTemplateDirectory = strOutputRootDirectory + strTemplateType + "\\" + strFullLanguage + "\\" + strProductName;
							// Both deletes share one try block. If the 1033 folder is missing, the
							// first call throws and the product folder is left in place.
							System.IO.Directory.Delete(strOutputTemplateDirectory + "\\1033",true);
							System.IO.Directory.Delete(strOutputTemplateDirectory,true);
						}
						catch (System.Exception errorExp) 
						{
						}
					}
				}
			}
		}
	}
}
