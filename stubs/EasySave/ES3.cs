// Stand-in for Easy Save 3: skeleton.
public static class ES3 { }
public class ES3SerializableAttribute : System.Attribute { }
