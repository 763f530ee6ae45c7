/*
 * Names four status blocks: scan mode, progress, file name, file format.
 */
using System.Windows.Forms;
using NTwain;
using NTwain.Data;

namespace zeus
{
    public enum STATUSBLOCK
    {
        SCANMODE,
        PROGRESS,
        FILENAME,
        FILEFORMAT
    };
};
