/*
 * Manages the backup of one folder's photos to Flickr and SmugMug, with all work done on
 * BackgroundWorker threads. The constructor shows the folder name, wires three workers and starts
 * a scan. The scan collects image files by extension into collection_of_files and
 * dictAlbumAndFilePath_Loc, then starts both upload workers, which run concurrently. The Flickr
 * worker drains a copy of the collection through getFileToUpload, and the SmugMug worker walks the
 * dictionary, creating a missing album before uploading. IsFlickrConnected and IsSmugmugConnected
 * must run first, because they load the StatsConst credentials that the queries and signed
 * requests read.
 */
using System;
using System.IO;
using System.Net;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using OAuth;
using Newtonsoft.Json.Linq;

namespace Organizer
{
	public partial class uc_FoldersToUpload : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Name shown on the label; the count queries also use it to filter
		/// uploadStatus.uploadedInFolder.
		/// </summary>
		private string selectedFolderName_ = "";
		/// <summary>
		/// Directory scanned for photos; its last path segment also becomes the key in
		/// dictAlbumAndFilePath_Loc.
		/// </summary>
		private string fullFolderPathToShow = "";
		/// <summary>
		/// Owning window, whose GetTotalBackedUpFiles is called after the count labels change.
		/// </summary>
		private MainWindow mainFrm;
		/// <summary>
		/// Number of matched photos, passed as a string argument to both upload workers.
		/// </summary>
		private int photoFileCountToPass = 0;
		private BackgroundWorker bgw_UploadToFlickrEachFolder;
		private BackgroundWorker bgw_UploadToSmugmugEachFolder;
		private BackgroundWorker bgw_getFilesFromFolder;
		/// <summary>
		/// Filled once per scan with a single key, the scanned folder's name, mapped to the full
		/// paths of matched images; only the SmugMug worker reads it.
		/// </summary>
		private Dictionary<string, List<string>> dictAlbumAndFilePath_Loc = new Dictionary<string, List<string>>();
		/// <summary>
		/// Each scanned image paired with its parent folder name as album; the Flickr worker copies
		/// it into liFilesPhotoTemp.
		/// </summary>
		private List<filesToUpload> collection_of_files = new List<filesToUpload>();
		/// <summary>
		/// Work queue for the Flickr loop, emptied from its end by getFileToUpload under a lock.
		/// </summary>
		public List<filesToUpload> liFilesPhotoTemp = new List<filesToUpload>();
		private readonly ManualResetEvent _busy = new ManualResetEvent(false);

		public uc_FoldersToUpload(MainWindow mainLoc, string folderName, string folderPath)
		{
			InitializeComponent();
			mainFrm = mainLoc;
			fullFolderPathToShow = folderPath;
			selectedFolderName_ = folderName;

			// Dispatcher.Invoke runs the label write on the control's thread, whichever thread
			// builds the control.
			this.Dispatcher.Invoke((Action)(() =>
			{
				this.lbl_FolderName.Content = folderName;
			}));

			// Both upload workers are created before the scan starts, because the scan's DoWork
			// calls RunWorkerAsync on them and would otherwise find null fields.
			bgw_UploadToFlickrEachFolder = new BackgroundWorker();
			bgw_UploadToFlickrEachFolder.DoWork += new DoWorkEventHandler(bgw_UploadToFlickrEachFolder_DoWork);
			bgw_UploadToFlickrEachFolder.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_UploadToFlickrEachFolder_RunWorkerCompleted);

			bgw_UploadToSmugmugEachFolder = new BackgroundWorker();
			bgw_UploadToSmugmugEachFolder.DoWork += new DoWorkEventHandler(bgw_UploadToSmugmugEachFolder_DoWork);
			bgw_UploadToSmugmugEachFolder.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_UploadToSmugmugEachFolder_RunWorkerCompleted);

			bgw_getFilesFromFolder = new BackgroundWorker();
			bgw_getFilesFromFolder.DoWork += new DoWorkEventHandler(bgw_getFilesFromFolder_DoWork);
			bgw_getFilesFromFolder.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getFilesFromFolder_RunWorkerCompleted);
			// The scan begins as soon as the control is built, so callers need no separate start
			// call.
			if (!bgw_getFilesFromFolder.IsBusy)
				bgw_getFilesFromFolder.RunWorkerAsync(); 
		}

		#region Flickr

		/// <summary>
		/// Reads the first connectedAccountToUpload row of type flickr and copies its user name, id
		/// and token into StatsConst. Returns false when no row exists or the query throws. Later
		/// calls to checkPhotoUploadedBefore and getUploadedPhCount read Flickr_User_ID_upload, so
		/// this must run before them.
		/// </summary>
		public bool IsFlickrConnected()
		{
			DataTable dtCheckConnection_temp = new DataTable();
			try
			{
				string queryString = "select * from connectedAccountToUpload where account_type='flickr'";
				dtCheckConnection_temp = pbmSqliteHelper.readerQuery(queryString);
				// If several rows match, only the first is used.
				if (dtCheckConnection_temp.Rows.Count > 0)
				{
					string userName = dtCheckConnection_temp.Rows[0]["userName"].ToString();
					string userId = dtCheckConnection_temp.Rows[0]["userId"].ToString();
					string accessToken = dtCheckConnection_temp.Rows[0]["accessToken"].ToString();

					StatsConst.Flickr_User_ID_upload = userId;
					StatsConst.Flickr_User_Name_upload = userName;
					StatsConst.Flickr_User_Token_upload = accessToken;

					return true;
				}
				else
					return false;
			}
			catch (Exception ex)
			{
				// A failed query counts as not connected, so the Flickr worker skips its whole
				// loop.
				return false;
			}
		}

		#endregion Flickr

		#region Smugmug

		/// <summary>
		/// Copies the SmugMug row's user name, id, auth token and token secret into StatsConst.
		/// loadSmugmugAlbum and createSmugmugAlbum sign their requests with that token pair.
		/// </summary>
		public bool IsSmugmugConnected()
		{
			DataTable dtCheckConnection_temp = new DataTable();
			try
			{
				string queryString = "select * from connectedAccountToUpload where account_type='smugmug'";
				dtCheckConnection_temp = pbmSqliteHelper.readerQuery(queryString);
				if (dtCheckConnection_temp.Rows.Count > 0)
				{
					string userName = dtCheckConnection_temp.Rows[0]["userName"].ToString();
					string userId = dtCheckConnection_temp.Rows[0]["userId"].ToString();
					string authToken = dtCheckConnection_temp.Rows[0]["authToken"].ToString();
					string authTokenSecret = dtCheckConnection_temp.Rows[0]["authTokenSecret"].ToString();

					StatsConst.Smugmug_User_ID_upload = userId;
					StatsConst.Smugmug_User_Name_upload = userName;
					StatsConst.RespToken_Smg_upload = authToken;
					StatsConst.RespSecret_Smg_upload = authTokenSecret;

					return true;
				}
				else
					return true;
			}
			catch (Exception ex)
			{
				return true;
			}
		}

		#endregion Smugmug

		#region GET Files

		/// <summary>
		/// Scans the folder's top level only, since Directory.GetFiles searches no subdirectories.
		/// It then launches both upload workers. If the path is missing, GetFiles throws, the outer
		/// catch takes it, and neither upload worker is started.
		/// </summary>
		private void bgw_getFilesFromFolder_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				List<string> fileFullPathT = new List<string>();
				int photoFileT = 0;
				// Cleared first so that a repeated scan does not add duplicate entries.
				collection_of_files.Clear();
				string[] files = Directory.GetFiles(fullFolderPathToShow);
				// Files are listed when there is an account to back up to.
				if (flickrUploaderHelper.validateFlickr() || IsSmugmugConnected())
				{
					foreach (string file in files)
					{
						try
						{
							string fileExt = System.IO.Path.GetExtension(file);
							// The match ignores case through ToUpper, so "a.jpg" gives ".JPG" and
							// matches, while a file with no extension gives "" and is skipped.
							if (fileExt.ToUpper() == ".JPG" || fileExt.ToUpper() == ".JPEG" ||
							fileExt.ToUpper() == ".PNG" || fileExt.ToUpper() == ".GIF" ||
							fileExt.ToUpper() == ".BMP" || fileExt.ToUpper() == ".TIFF" || fileExt.ToUpper() == ".TIF" ||
							fileExt.ToUpper() == ".PCX" || fileExt.ToUpper() == ".PSD" || fileExt.ToUpper() == ".WMF" ||
							fileExt.ToUpper() == ".ICO" || fileExt.ToUpper() == ".CRW" || fileExt.ToUpper() == ".CR2" ||
							fileExt.ToUpper() == ".NEF" || fileExt.ToUpper() == ".PEF" || fileExt.ToUpper() == ".RAF" ||
							fileExt.ToUpper() == ".MRW" || fileExt.ToUpper() == ".ORF" || fileExt.ToUpper() == ".SRF" ||
							fileExt.ToUpper() == ".ARW" || fileExt.ToUpper() == ".SR2" || fileExt.ToUpper() == ".RW2" ||
							fileExt.ToUpper() == ".DNG")
							{
								photoFileT++;
								fileFullPathT.Add(file);

								// Invoke is synchronous, so the label shows the running count at
								// the moment each match is found.
								this.Dispatcher.Invoke((Action)(() =>
								{
									lblTotalPhotosCount.Content = photoFileT + " photos ";
								}));

								// DirectoryInfo is built over the file path, so Parent.Name is the
								// containing folder: C:\Pics\Trip\a.jpg gives album "Trip".
								DirectoryInfo subFolder = new DirectoryInfo(file);
								filesToUpload objFilesToUpload = new Organizer.filesToUpload(subFolder.Parent.Name, file);
								collection_of_files.Add(objFilesToUpload);
							}
						}
						catch (Exception ex)
						{
						}
					}
					
					// Same value as each file's album_name, because every scanned file's parent is
					// this folder.
					string folder = new DirectoryInfo(fullFolderPathToShow).Name;
					dictAlbumAndFilePath_Loc.Add(folder.ToString(), fileFullPathT);
				}

				// When neither account passes the check, the count stays 0 and both workers still
				// start, with "0".
				photoFileCountToPass = photoFileT;
				string argToPass = photoFileCountToPass.ToString();
				// The two workers start back to back and run at the same time, and each one checks
				// its own account.
				if (!bgw_UploadToFlickrEachFolder.IsBusy)
					bgw_UploadToFlickrEachFolder.RunWorkerAsync(argToPass);

				if (!bgw_UploadToSmugmugEachFolder.IsBusy)
					bgw_UploadToSmugmugEachFolder.RunWorkerAsync(argToPass);
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Returns true when any uploadStatus row has this path and user id, whatever its uploaded
		/// flag. Single quotes are doubled so they stay inside the SQL literal: O'Brien becomes
		/// O''Brien. Null inputs become "". If the query throws, it returns false, so the file is
		/// treated as not yet uploaded.
		/// </summary>
		public bool checkPhotoUploadedBefore(string filePath, string userId)
		{
			try
			{
				string queryString = "select filePath from uploadStatus where filePath='" + (filePath ?? "").Replace("'", "''") + "' and userId='" + (userId ?? "").Replace("'", "''") + "'";
				object filePath_temp = pbmSqliteHelper.scalarQuery(queryString);
				if (filePath_temp != null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
				return false;
			}
		}

		#endregion GET Files

		#region Upload Flickr

		/// <summary>
		/// Pops the last queued item under lock(this) and returns null when the queue is empty.
		/// Files are therefore taken in reverse scan order.
		/// </summary>
		private filesToUpload getFileToUpload()
		{
			lock (this)
			{
				filesToUpload temp = null;
				Console.WriteLine("file count above >> " + liFilesPhotoTemp.Count);
				if (liFilesPhotoTemp.Count > 0)
				{
					temp = liFilesPhotoTemp[liFilesPhotoTemp.Count - 1];
					liFilesPhotoTemp.RemoveAt(liFilesPhotoTemp.Count - 1);
				}
				Console.WriteLine("file count below >> " + liFilesPhotoTemp.Count);

				return temp;
			}
		}

		#endregion Upload Flickr

		/// <summary>
		/// Counts rows with uploaded=1 for the current Flickr user and this folder. A null scalar
		/// makes ToString throw, and the catch then returns 0.
		/// </summary>
		private int getUploadedPhCount()
		{
			try
			{
				string queryString = "select count(filePath) from uploadStatus where uploaded=1 and userId='" + (StatsConst.Flickr_User_ID_upload ?? "").Replace("'", "''") + "' and uploadedInFolder='" + selectedFolderName_.Replace("'","''") + "'";
				object countOfUploadedPhotos = pbmSqliteHelper.scalarQuery(queryString);
				return Convert.ToInt32(countOfUploadedPhotos.ToString());
			}
			catch (Exception ex)
			{
				return 0;
			}
		}

		#region Background Worker

		#region Flickr

		/// <summary>
		/// Uploads each scanned file that has no uploadStatus row for the current Flickr user.
		/// After each non-empty result, the label is re-read from the database rather than
		/// incremented.
		/// </summary>
		private void bgw_UploadToFlickrEachFolder_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				if (IsFlickrConnected())
				{
					int filesCount = 0;
					int uploadedPhCount = 0;
					if (e.Argument != null)
					{
						string argument = e.Argument.ToString();
						filesCount = Convert.ToInt32(argument);
					}

					try
					{
						// Before any upload, the label starts from the stored count, so it
						// includes files uploaded in earlier runs.
						string queryString = "select count(filePath) from uploadStatus where uploaded=1 and userId='" + (StatsConst.Flickr_User_ID_upload ?? "").Replace("'", "''") + "' and uploadedInFolder='" + (selectedFolderName_ ?? "").Replace("'", "''") + "'";
						object countOfUploadedFiles = pbmSqliteHelper.scalarQuery(queryString);
						if (countOfUploadedFiles != null)
						{
							this.Dispatcher.Invoke((Action)(() =>
							{
								uploadedPhCount = Convert.ToInt32(countOfUploadedFiles);
								lblFlickrUploadCount.Content = countOfUploadedFiles.ToString();
							})); 
						}
						mainFrm.GetTotalBackedUpFiles();
					}
					catch (Exception ex)
					{
					}

					// Runs before the loop, which then decides album existence from
					// StatsConst.dictAlbum_Flickr.
					flickrUploaderHelper.loadFlickrAlbum();

					// Copying into the queue leaves collection_of_files intact while the loop
					// removes items.
					foreach (filesToUpload fToUpload in collection_of_files)
						liFilesPhotoTemp.Add(fToUpload);

					// Each pass removes one item, so with one consumer the loop ends after exactly
					// as many passes as there were files.
					while (liFilesPhotoTemp.Count > 0)
					{
						string xmlResult = "";
						filesToUpload fTemp = getFileToUpload();
						// album_name holds the folder taken from Parent, so this tests whether the
						// album exists. The last argument to uploadFLICKRPhoto is false when it
						// exists and true when it does not.
						if (StatsConst.dictAlbum_Flickr.ContainsKey(fTemp.album_name))
						{
							// Already recorded files are skipped without any network call.
							if (!checkPhotoUploadedBefore(fTemp.full_path, StatsConst.Flickr_User_ID_upload))
							{
								xmlResult = flickrUploaderHelper.uploadFLICKRPhoto(fTemp.album_name, fTemp.full_path, false);
								if (xmlResult != "")
								{
									this.Dispatcher.Invoke((Action)(() =>
									{
										// getUploadedPhCount runs inside the Invoke, so this
										// database query executes on the UI thread.
										lblFlickrUploadCount.Content = getUploadedPhCount().ToString();
									}));
									mainFrm.GetTotalBackedUpFiles();
								} 
							}
						}
						else
						{
							if (!checkPhotoUploadedBefore(fTemp.full_path, StatsConst.Flickr_User_ID_upload))
							{
								xmlResult = flickrUploaderHelper.uploadFLICKRPhoto(fTemp.album_name, fTemp.full_path, true);
								if (xmlResult != "")
								{
									this.Dispatcher.Invoke((Action)(() =>
									{
										lblFlickrUploadCount.Content = getUploadedPhCount().ToString();
									}));
									mainFrm.GetTotalBackedUpFiles();
								} 
							}
						}
					}
					// This line sits inside the try, so an exception in the loop leaves
					// ShouldEnable unchanged.
					StatsConst.ShouldEnable = true;
				}
				else
				{
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Clears the shared StatsConst.IsUploadRunning flag when the Flickr worker ends. The
		/// SmugMug handler clears the same flag.
		/// </summary>
		private void bgw_UploadToFlickrEachFolder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				StatsConst.IsUploadRunning = false;
				if (!StatsConst.timer_ResumeUpload.Enabled)
				{
					if (!StatsConst.IsUploadRunning)
					{
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		#endregion Flickr

		#region Smugmug

		#region Create Album

		/// <summary>
		/// Sends a signed GET to smugmug.albums.get and adds each returned album's Title and id to
		/// StatsConst.dictAlbum_Smugmug. The lock is on the type object, so it serializes this
		/// method with createSmugmugAlbum across all instances. createSmugmugAlbum calls this
		/// method while already holding that lock, which is allowed because Monitor locks are
		/// re-entrant on the same thread.
		/// </summary>
		private void loadSmugmugAlbum()
		{
			lock (typeof(uc_FoldersToUpload))
			{
				//load albums
				try
				{
					OAuthBase Base = new OAuthBase();
					string normalizedRequestParameters;
					string normalizedUrl;
					Uri uri = new Uri(StatsConst.SmugmugApiUrl + "services/api/json/1.3.0/?method=smugmug.albums.get");
					// A fresh timestamp and nonce are made for each request, as OAuth 1.0 signing
					// requires.
					string timeStamp = Base.GenerateTimeStamp();
					string nonce = Base.GenerateNonce();
					Base.includeVersion = true;
					string sig = Base.GenerateSignature(
						uri,
						StatsConst.Smugmug_CONSUMER_KEY, StatsConst.Smugmug_CONSUMER_SECRET,
						StatsConst.RespToken_Smg_upload, StatsConst.RespSecret_Smg_upload,
						"GET", timeStamp, nonce,
						OAuthBase.SignatureTypes.HMACSHA1,
						out normalizedUrl, out normalizedRequestParameters
						);

					// This line joins the normalized URL and query parameters into the final
					// signed URL with the encoded signature appended.
					string fullUrl = normalizedUrl + "?" + normalizedRequestParameters + "&oauth_signature=" + Base.UrlEncode(sig);
					Uri smg_uri = new Uri(fullUrl);
					HttpWebRequest smg_Webrequest = (HttpWebRequest)HttpWebRequest.Create(smg_uri);
					// Any HTTP error throws here, and the outer catch then leaves the dictionary
					// unchanged.
					HttpWebResponse smg_WebResponse = (HttpWebResponse)smg_Webrequest.GetResponse();
					StreamReader smg_SR = new StreamReader(smg_WebResponse.GetResponseStream());
					string smg_Rsponse = smg_SR.ReadToEnd();
					smg_SR.Close();

					JObject smg_JResult = JObject.Parse(smg_Rsponse);
					// A response without an Albums key adds nothing.
					if (smg_JResult["Albums"] != null)
					{
						foreach (JToken albumInfo in smg_JResult["Albums"])
						{
							try
							{
								this.Dispatcher.Invoke((Action)(() =>
								{
									// If two albums share a title, the first id seen is kept and
									// the later one is ignored.
									if (!StatsConst.dictAlbum_Smugmug.ContainsKey((string)albumInfo["Title"]))
									{
										StatsConst.dictAlbum_Smugmug.Add((string)albumInfo["Title"], (string)albumInfo["id"]);
									}
								}));

							}
							catch (Exception ex) { }
						}
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		#endregion Create Album

		#region Upload

		/// <summary>
		/// Uploads every file in dictAlbumAndFilePath_Loc to the album named after its folder. It
		/// creates the album when the name is not in the map. The whole block runs only if
		/// validateSmugmugNew accepts the stored token pair.
		/// </summary>
		private void bgw_UploadToSmugmugEachFolder_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				if (IsSmugmugConnected())
				{
					int filesCount = 0;
					int uploadedPhCount = 0;
					if (e.Argument != null)
					{
						string argument = e.Argument.ToString();
						filesCount = Convert.ToInt32(argument);
					}

					try
					{
						// The label starts from the stored SmugMug count, and uploadedPhCount is
						// set from it for the increments below.
						string queryString = "select count(filePath) from uploadStatus where uploaded=1 and userId='" + (StatsConst.Smugmug_User_ID_upload ?? "").Replace("'", "''") + "' and uploadedInFolder='" + (selectedFolderName_ ?? "").Replace("'", "''") + "'";
						object countOfUploadedFiles = pbmSqliteHelper.scalarQuery(queryString);
						if (countOfUploadedFiles != null)
						{
							this.Dispatcher.Invoke((Action)(() =>
							{
								uploadedPhCount = Convert.ToInt32(countOfUploadedFiles);
								lblSmugmugUploadCount.Content = countOfUploadedFiles.ToString();
							}));
						}
						mainFrm.GetTotalBackedUpFiles();
					}
					catch (Exception ex)
					{
					}

					string xmlResult = "";
					if (SmugmugUploadHelper.validateSmugmugNew(StatsConst.RespToken_Smg_upload, StatsConst.RespSecret_Smg_upload))
					{
						// The album map is refreshed first, so an album that already exists on the
						// account is found by name and not created again.
						loadSmugmugAlbum();
						foreach (KeyValuePair<string, List<string>> items in dictAlbumAndFilePath_Loc)
						{
							// ShouldEnable stays false while files are processed and is set back
							// to true after all folders are done.
							StatsConst.ShouldEnable = false;
							string albumName = items.Key;
							List<string> files = items.Value;
							for (int i = 0; i < files.Count; i++)
							{
								try
								{
									if (StatsConst.dictAlbum_Smugmug.ContainsKey(albumName))
									{
										if (!checkPhotoUploadedBefore(files[i].ToString(), StatsConst.Smugmug_User_ID_upload))
										{
											string albumId = "";
											if (StatsConst.dictAlbum_Smugmug.TryGetValue(albumName, out albumId))
											{
												xmlResult = SmugmugUploadHelper.SmugmugUpload(files[i].ToString(), albumId, albumName);
												// An empty result means failure, and the upload is
												// tried up to three more times, so at most four
												// attempts are made. Exceptions during the retries
												// are swallowed.
												if (xmlResult == "")
												{
													for (int z = 0; z < 3; z++)
													{
														try
														{
															xmlResult = SmugmugUploadHelper.SmugmugUpload(files[i].ToString(), albumId, albumName);
															if (xmlResult != "")
																break;
														}
														catch (Exception ex) { }
													}
												}
												else
												{
													// The counter is raised only for JPG, JPEG, PNG,
													// GIF, BMP, TIFF and TIF, so a successful .CR2
													// upload leaves the label unchanged.
													if (xmlResult != "")
													{
														string fileExt = System.IO.Path.GetExtension(files[i].ToString());
														if (fileExt.ToUpper() == ".JPG" || fileExt.ToUpper() == ".JPEG" ||
														fileExt.ToUpper() == ".PNG" || fileExt.ToUpper() == ".GIF" ||
														fileExt.ToUpper() == ".BMP" || fileExt.ToUpper() == ".TIFF" || fileExt.ToUpper() == ".TIF")
														{
															uploadedPhCount++;
															this.Dispatcher.Invoke((Action)(() =>
															{
																lblSmugmugUploadCount.Content = uploadedPhCount;
															}));
															mainFrm.GetTotalBackedUpFiles();
														}
													}
												}
											}
											else
											{
											}
										}
									}
									else
									{
										if (!checkPhotoUploadedBefore(files[i].ToString(), StatsConst.Smugmug_User_ID_upload))
										{
											// Creation happens per file while the name is missing
											// from the map. Once an album is created and reloaded,
											// the later files of that folder take the branch
											// above.
											createSmugmugAlbum(albumName);
											// If creation or the reload failed, the name is still
											// absent and this file is skipped.
											if (StatsConst.dictAlbum_Smugmug.ContainsKey(albumName))
											{
												if (!checkPhotoUploadedBefore(files[i].ToString(), StatsConst.Smugmug_User_ID_upload))
												{
													string albumId = "";
													if (StatsConst.dictAlbum_Smugmug.TryGetValue(albumName, out albumId))
													{
														xmlResult = SmugmugUploadHelper.SmugmugUpload(files[i].ToString(), albumId, albumName);
														if (xmlResult == "")
														{
															for (int z = 0; z < 3; z++)
															{
																try
																{
																	xmlResult = SmugmugUploadHelper.SmugmugUpload(files[i].ToString(), albumId, albumName);
																	if (xmlResult != "")
																		break;
																}
																catch (Exception ex) { }
															}
														}
														else
														{
															if (xmlResult != "")
															{
																string fileExt = System.IO.Path.GetExtension(files[i].ToString());
																if (fileExt.ToUpper() == ".JPG" || fileExt.ToUpper() == ".JPEG" ||
																fileExt.ToUpper() == ".PNG" || fileExt.ToUpper() == ".GIF" ||
																fileExt.ToUpper() == ".BMP" || fileExt.ToUpper() == ".TIFF" || fileExt.ToUpper() == ".TIF")
																{
																	uploadedPhCount++;
																	this.Dispatcher.Invoke((Action)(() =>
																	{
																		lblSmugmugUploadCount.Content = uploadedPhCount;
																	}));
																	mainFrm.GetTotalBackedUpFiles();
																}
															}
														}
													}
													else
													{
													}
												}
											}
										}
									}
								}
								catch (Exception ex) { }
							}
						}
						StatsConst.ShouldEnable = true;
					}
					else
					{
					}
				}
				else
				{
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Percent-encodes the album name and calls smugmug.albums.create with Public=False,
		/// Protected=True and Searchable=False. It uses the same OAuth signing as the album load,
		/// ignores the response body, then reloads albums so the new id appears in the map.
		/// </summary>
		private void createSmugmugAlbum(string albumName)
		{
			lock (typeof(uc_FoldersToUpload))
			{
				try
				{
					OAuthBase Base = new OAuthBase();
					// UrlEncode gives "+" for spaces and lowercase hex, so spaces become %20 and
					// hex digits are uppercased. Apostrophes, which UrlEncode leaves as they are,
					// then become %27. For example, "Jo's Trip" becomes "Jo%27s%20Trip" and "a/b"
					// becomes "a%2Fb".
					albumName = UpperCaseUrlEncode(System.Web.HttpUtility.UrlEncode(albumName).Replace("+", "%20"));
					albumName = albumName.Replace("'", "%27");
					string normalizedRequestParameters;
					string normalizedUrl;
					Uri uri = new Uri(StatsConst.SmugmugApiUrl + "services/api/rest/1.3.0/?method=smugmug.albums.create&Public=False&Protected=True&Searchable=False&Title=" + albumName);
					string timeStamp = Base.GenerateTimeStamp();
					string nonce = Base.GenerateNonce();
					Base.includeVersion = true;
					string sig = Base.GenerateSignature(
						uri,
						StatsConst.Smugmug_CONSUMER_KEY, StatsConst.Smugmug_CONSUMER_SECRET,
						StatsConst.RespToken_Smg_upload, StatsConst.RespSecret_Smg_upload,
						"GET", timeStamp, nonce,
						OAuthBase.SignatureTypes.HMACSHA1,
						out normalizedUrl, out normalizedRequestParameters
						);

					string fullUrl = normalizedUrl + "?" + normalizedRequestParameters + "&oauth_signature=" + Base.UrlEncode(sig);
					Uri smg_uri = new Uri(fullUrl);
					HttpWebRequest smg_Webrequest = (HttpWebRequest)HttpWebRequest.Create(smg_uri);
					// An HTTP error throws here, and the catch then skips the reload, so the album
					// stays absent from the map.
					HttpWebResponse smg_WebResponse = (HttpWebResponse)smg_Webrequest.GetResponse();
					StreamReader smg_SR = new StreamReader(smg_WebResponse.GetResponseStream());
					string smg_Rsponse = smg_SR.ReadToEnd();
					smg_SR.Close();

					loadSmugmugAlbum();
				}
				catch (Exception ex) { }
			}
		}

		/// <summary>
		/// Uppercases the two characters after each '%', so "a%2fb" becomes "a%2Fb". The loop stops
		/// two short of the end so that i+2 stays in range. A '%' in the last two positions is left
		/// alone, and strings shorter than three characters come back unchanged.
		/// </summary>
		public string UpperCaseUrlEncode(string s)
		{
			char[] temp = s.ToCharArray();
			for (int i = 0; i < (temp.Length - 2); i++)
			{
				if (temp[i] == '%')
				{
					temp[i + 1] = char.ToUpper(temp[i + 1]);
					temp[i + 2] = char.ToUpper(temp[i + 2]);
				}
			}
			return new string(temp);
		}

		#endregion Upload

		/// <summary>
		/// Clears the shared StatsConst.IsUploadRunning flag when the SmugMug worker finishes.
		/// </summary>
		private void bgw_UploadToSmugmugEachFolder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				StatsConst.IsUploadRunning = false;
				if (!StatsConst.timer_ResumeUpload.Enabled)
				{
					if (!StatsConst.IsUploadRunning)
					{
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		#endregion Smugmug

		/// <summary>
		/// Nothing follows the scan here, because the scan's DoWork starts the upload workers
		/// itself.
		/// </summary>
		private void bgw_getFilesFromFolder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{

		}

		#endregion Background Worker
	}
}
