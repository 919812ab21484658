/*
 * Looks up an IDownloadModel class of the library by the name in the first argument and builds it
 * by reflection with the address, plus a Downloadmode for XunLaiYunModel. It then resolves the
 * model, prints its name, length and entries, and copies its whole byte range to the output file.
 * Exit code 2 means bad usage or an unknown model, 1 means Initialization returned false, and 0
 * means success.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DownloadService;

namespace Fetch
{
    /// <summary>
    /// A short caller of the library: resolves an address with the named model and saves the file.
    /// Usage: Fetch &lt;Model&gt; &lt;address&gt; &lt;out-file&gt; [mode]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Fetch <Model> <address> <out-file> [mode]");
                return 2;
            }
            // The name is looked up inside the DownloadService namespace and matched
            // case-sensitively, so "LocalModel" finds DownloadService.LocalModel; a name with no
            // match gives null.
            Type type = typeof(IDownloadModel).Assembly.GetType("DownloadService." + args[0]);
            if (type == null || !typeof(IDownloadModel).IsAssignableFrom(type))
            {
                Console.Error.WriteLine("No model named {0}", args[0]);
                return 2;
            }
            // Only XunLaiYunModel gets a second argument; Enum.Parse matches the mode
            // case-sensitively and throws ArgumentException for a name that is not in
            // Downloadmode.
            object[] arguments = type == typeof(XunLaiYunModel)
                ? new object[] { args[1], Enum.Parse(typeof(Downloadmode), args.Length > 3 ? args[3] : "xunleiyun") }
                : new object[] { args[1] };
            // The constructor that takes the address (and mode) first; optional parameters keep their defaults.
            ConstructorInfo constructor = type.GetConstructors().First(c => c.GetParameters().Length >= arguments.Length
                && c.GetParameters().Skip(arguments.Length).All(p => p.IsOptional));
            // Each position past the given arguments is filled with that parameter's DefaultValue,
            // so a constructor (string, int = 3) called with one argument receives the address and
            // 3.
            IDownloadModel model = (IDownloadModel)constructor.Invoke(constructor.GetParameters()
                .Select((p, i) => i < arguments.Length ? arguments[i] : p.DefaultValue).ToArray());

            if (!model.Initialization())
            {
                Console.WriteLine("Could not resolve {0}", args[1]);
                return 1;
            }
            Console.WriteLine("Name: {0}", model.GetName());
            Console.WriteLine("Length: {0}", model.Length);
            for (int i = 0; i < model.GetList.Count; i++)
                Console.WriteLine("Entry {0}: {1} bytes, {2}", i, model.GetList[i].Length, model.GetList[i].Url);

            long written;
            // Both ends of the range are inclusive, so 0 to Length - 1 asks for every byte: for a
            // Length of 1000 that is bytes 0 through 999.
            using (Stream source = model.GetResponseStream(0, model.Length - 1))
            using (FileStream target = File.Create(args[2]))
            {
                source.CopyTo(target);
                // The count is taken before the using block disposes the target.
                written = target.Length;
            }
            model.Abort();
            Console.WriteLine("Wrote {0} bytes to {1}", written, args[2]);
            return 0;
        }
    }
}
