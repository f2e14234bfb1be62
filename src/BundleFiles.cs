internal static class BundleFiles
{
    public const string Version = "0.3.0.1";
    public const string BuildId = "d273660aaa68dc8c";

    public static readonly string[][] Items;

    /// <summary>
    /// Each entry is a file name and the lowercase hex SHA-256 of its contents. The name is also
    /// the embedded resource suffix after "payload.", and entry 0 is the file the self-test alters.
    /// </summary>
    static BundleFiles()
    {
        Items = new string[][]
        {
            new[] { "TordaTra-Chat.exe", "5ecbaa1454a2afa81e53cbf749e77a3c40900af3ebae3e234bfc24fa7e8e6b0f" },
            new[] { "TordaTra-Worker.exe", "25273e872ef5ff7648907fbb8ce73463e7388bec67f2f75aae6752672bfd4848" },
            new[] { "Microsoft.Web.WebView2.Core.dll", "e6f54c8ce208e3797c427d01ad671b47cb25abc85604753d6ec2546d0ffef550" },
            new[] { "Microsoft.Web.WebView2.WinForms.dll", "cc3d2937c350a4f5e20399855bcab4fe695a395308feb2ed67394faa6a1ae849" },
            new[] { "WebView2Loader.dll", "c66e4a92fdc7a216118e43b7a5024ea2200e8c43f9310bf20d96a0084f82c5bc" },
            new[] { "tordatra.ico", "0f63135b0c47d165ec9840bddb687e993457fdba5484112303b50a6d0680f71a" }
        };
    }
}
