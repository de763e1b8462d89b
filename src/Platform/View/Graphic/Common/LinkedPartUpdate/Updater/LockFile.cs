/*
 * Claims a linked-part folder by writing the current process ID into a lock file there, after
 * first reading the ID the file held before. File.Open with no FileShare argument opens without
 * sharing, so while Lock keeps the stream open, another open of the file fails until Unlock closes
 * it.
 */
using System;
using System.Text;
using System.IO;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    class LockFile
    {
        static string lockFileName = "LinkedPartUpdateLockFile.lock";
        string lockFilePath;
        System.IO.FileStream lockFile;
        int myPid, previousPid;

        public LockFile(String linkedPartFolder)
        {
            lockFilePath = linkedPartFolder + @"\" + LockFile.lockFileName;
            myPid = System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        public void Lock()
        {
            try
            {
                lockFile = System.IO.File.Open(lockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                byte[] buffer = new byte[sizeof(int)];
                // An empty or new file reads no bytes, so the buffer stays zero and previousPid
                // becomes 0.
                lockFile.Read(buffer, 0, sizeof(int));
                previousPid = BitConverter.ToInt32(buffer,0);
                buffer.Initialize();
                // Rewind so the current ID overwrites the first four bytes in place.
                lockFile.Seek(0, SeekOrigin.Begin);

                buffer = BitConverter.GetBytes(myPid);
                lockFile.Write(buffer, 0, sizeof(int));
            }catch(System.Exception e){
                if (lockFile != null)
                {
                    lockFile.Close();
                }
                throw new CollisionException(Resources.LphCollisionExceptionMsg, e);
            }
        }

        public void Unlock()
        {
            if (lockFile != null) { 
                lockFile.Close();
            }
        }

        /// <summary>
        /// Only meaningful after Lock has set previousPid.
        /// </summary>
        public Boolean IsSamePreviousUser()
        {
            return (myPid == previousPid);
        }
    }
}
