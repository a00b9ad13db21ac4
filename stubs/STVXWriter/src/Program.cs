// Stand-in for the writing program that the model's WriterController starts as STVXWriter (not in this
// tree). It takes the content IDs as its arguments, finds each recording's files through the TV SDK (the
// simulated receiver: a recording's files are the files in its partition's folder), copies them into the
// folder that stands in for the medium, and exits: 0 when every recording was copied, 1 otherwise.
// Setting: environment variable IXTEVIK_WRITER_MEDIUM, the medium's folder.
using System;
using System.Collections.Generic;
using System.IO;
using Ixtevik.DigitalTV;

static class Program
{
    static int Main(string[] args)
    {
        string medium = Environment.GetEnvironmentVariable("IXTEVIK_WRITER_MEDIUM");
        if (string.IsNullOrEmpty(medium))
        {
            Console.Error.WriteLine("IXTEVIK_WRITER_MEDIUM names no medium folder.");
            return 1;
        }
        Directory.CreateDirectory(medium);

        int result = 0;
        using (SdkRoot sdk = SdkRoot.Initialize((sender, e) => { }, true, new InitParameter()))
        {
            Dictionary<uint, PartitionInfo> partitions = sdk.GetIConfig().GetRecordPartitionList();
            foreach (string arg in args)
            {
                try
                {
                    ContentInfo content = sdk.GetIContentControl().GetContentInfo(uint.Parse(arg));
                    foreach (string file in Directory.GetFiles(partitions[content.PartitionId].Path))
                    {
                        File.Copy(file, Path.Combine(medium, Path.GetFileName(file)), true);
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(arg + ": " + ex.Message);
                    result = 1;
                }
            }
        }
        return result;
    }
}
