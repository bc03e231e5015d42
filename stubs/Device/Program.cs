// The phone: launches the Android head as Android does and shows a text screen driven by commands.
System.Console.WriteLine("AlnoVik device");
