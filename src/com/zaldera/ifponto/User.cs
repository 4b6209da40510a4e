/*
 * Keeps a list of holders as a singly linked chain of User nodes ordered by ascending rfid. The
 * nodes are built from JSON objects, saved to and loaded from a file of serialized nodes, and
 * searched by rfid, nro or any JSON key. getUserList passes each JSON object through insert, which
 * returns the possibly new head, so callers must keep the returned node; remove works the same
 * way. save writes each node on its own and load relinks them in file order, so a saved sorted
 * list comes back sorted. The static online methods build a form body from a JSON request and POST
 * it to a URL taken from the device configuration, returning the response text or null.
 */
namespace com.zaldera.ifponto
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using IKVM.Attributes;
    using IKVM.Runtime;
    using java.io;
    using java.lang;
    using java.net;
    using java.text;
    using java.util;
    using org.json.simple;
    using org.json.simple.parser;

    [global::System.Serializable]
    [Implements(new string[] { "java.io.Serializable" })]
    public class User : Object, java.io.Serializable.__Interface, ISerializable
    {
        // Java serialization checks this value against the one stored in a saved users file, so
        // changing it makes earlier files fail to load.
        private const long serialVersionUID = 1L;

        [global::System.Security.SecurityCritical, HideFromJava]
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Hands .NET serialization of this object to the runtime's Java serialization helper,
            // so it is stored the same way the java.io streams store it.
            ikvm.@internal.Serialization.writeObject(this, info);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            this.GetObjectData(info, context);
        }

        [HideFromJava]
        protected User(SerializationInfo info, StreamingContext context)
        {
            // Rebuilds the fields through the same helper that GetObjectData uses to write them.
            ikvm.@internal.Serialization.readObject(this, info);
        }

        // Link to the node with the next larger rfid, or null at the tail. save clears it for a
        // moment while writing each node.
        public User next;
        // The JSON object the node was built from. Lookups return this object, not the User.
        public JSONObject json;
        // Sort key of the list. Zero means the JSON gave no usable rfid, and insert drops such
        // nodes.
        public int rfid;
        public int id;
        public string nro;
        // Set when a node is built from JSON. save sets it again, but only on the node it is
        // called on.
        public Date dtupdate;

        [ThrowsAttribute(new string[] {"java.lang.ClassNotFoundException"}), MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] { 
            160, 86, 230, 70, 103, 249, 70, 226, 60, 130, 113, 226, 69, 143, 144, 105, 
            253, 73, 226, 58, 225, 70, 226, 61, 130, 241, 69, 102, 250, 69, 226, 61, 
            130, 177
        })]
        public static User load(string filename)
        {
            // Stays null if the file holds no object, so an empty or unreadable file gives a null
            // list rather than an empty node.
            User user = null;
            FileInputStream istream = null;
            ObjectInputStream objectStream;
            try
            {
                istream = new FileInputStream(filename);
                // The ObjectInputStream constructor reads the stream header. A file too short to
                // hold one throws here, which is logged and returns null.
                objectStream = new ObjectInputStream(istream);
            }
            catch (IOException exception)
            {
                System.err.println(exception.getMessage());
                if (istream != null)
                {
                    istream.close();
                }
                return null;
            }
            try
            {
                // Each stored node was written with next set to null, so the chain is rebuilt here
                // by linking the objects in the order they were read.
                User aux = user = (User) objectStream.readObject();
                User u;
                while ((u = (User) objectStream.readObject()) != null)
                {
                    aux.next = u;
                    aux = u;
                }
            }
            catch (EOFException)
            {
            }
            catch (IOException exception)
            {
                // Other read errors are only logged, so the caller gets the nodes read before the
                // failure.
                System.err.println(exception.getMessage());
            }
            try
            {
                objectStream.close();
                istream.close();
            }
            catch (IOException exception)
            {
                System.err.println(exception.getMessage());
            }
            return user;
        }

        [MethodImpl(MethodImplOptions.NoInlining), ThrowsAttribute(new string[] {"java.io.IOException"}), LineNumberTable(new byte[] {
            111, 103, 135, 139, 133, 103, 103, 103, 231, 59, 233, 72, 102, 102
        })]
        public virtual void save(string filename)
        {
            FileOutputStream fout = new FileOutputStream(filename);
            ObjectOutputStream oout = new ObjectOutputStream(fout);
            this.dtupdate = new Date();
            // Walks the whole chain from this node. Called on a node in the middle, it saves only
            // that node and the ones after it.
            for (User aux = this; aux != null; aux = aux.next)
            {
                User n = aux.next;
                // Clearing next keeps the serializer from writing the rest of the chain inside
                // this object. Each node then stands alone in the file, and load links the nodes
                // again. The link is restored right after the write.
                aux.next = null;
                oout.writeObject(aux);
                aux.next = n;
            }
            oout.close();
            fout.close();
        }

        [MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] {
            159, 185, 103, 135, 109, 214, 109, 155, 109, 255, 14, 69, 226, 61, 129, 144
        })]
        private void init(JSONObject _json)
        {
            // Keeps the whole JSON object even when its fields cannot be parsed.
            this.json = _json;
            this.next = null;
            if (_json.containsKey("nro"))
            {
                // Uses the value's string form, so a numeric nro such as 15 is stored as "15".
                this.nro = Object.instancehelper_toString(_json.get("nro"));
            }
            try
            {
                // rfid and id share one try block. If rfid fails to parse, id is not read and both
                // keep their earlier values. For example {"rfid":"abc","id":7} leaves rfid and id
                // at 0 after logging.
                if (_json.containsKey("rfid"))
                {
                    // The value may be a JSON number or a string, since its text form is parsed.
                    // {"rfid":1234} and {"rfid":"1234"} both give 1234.
                    this.rfid = Integer.parseInt(Object.instancehelper_toString(_json.get("rfid")));
                }
                if (_json.containsKey("id"))
                {
                    this.id = Integer.parseInt(Object.instancehelper_toString(_json.get("id")));
                }
            }
            catch (NumberFormatException exception)
            {
                System.err.println(exception.getMessage());
            }
        }

        [LineNumberTable(new byte[] {
            159, 174, 232, 51, 103, 103, 103, 103, 107, 231, 73, 103, 107
        }), MethodImpl(MethodImplOptions.NoInlining)]
        private User(JSONObject _json)
        {
            // Defaults are set first so that init only overwrites the keys the JSON holds.
            this.next = null;
            this.json = null;
            this.rfid = 0;
            this.id = 0;
            this.nro = "";
            this.dtupdate = null;
            this.init(_json);
            this.dtupdate = new Date();
        }

        [MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] {
            18, 130, 103, 104, 130, 98, 142, 103, 162, 142, 108, 162, 143, 110, 133, 142, 
            108, 142, 142, 108, 206, 103, 167, 226, 43, 238, 88, 135
        })]
        public virtual User insert(JSONObject jsono)
        {
            // Returns the head of the list after the insert, which may be the new node. Objects
            // whose rfid is 0 or failed to parse are dropped, and the list is returned as it was.
            User u = new User(jsono);
            if (u.rfid == 0)
            {
                return this;
            }
            User node = this;
            // A smaller rfid than the head's becomes the new head. With list 10→30, inserting 5
            // gives 5→10→30.
            if (node.rfid > u.rfid)
            {
                u.next = node;
                return u;
            }
            // A head with the same rfid is replaced by the new node, which takes over the head's
            // successor. The old head and its dtupdate are dropped.
            if (node.rfid == u.rfid)
            {
                u.next = node.next;
                return u;
            }
            User head = node;
            for (User n = node.next; n != null; n = n.next)
            {
                // Stops at the first node whose rfid is not smaller than the new one. Up to that
                // point node is the node before n.
                if (u.rfid <= n.rfid)
                {
                    if (node.rfid == u.rfid)
                    {
                        node.json = u.json;
                        node.id = u.id;
                    }
                    else if (n.rfid == u.rfid)
                    {
                        // A duplicate rfid in the middle of the list is updated in place: json, id
                        // and nro are copied and the node keeps its place in the list.
                        n.json = u.json;
                        n.id = u.id;
                        n.nro = u.nro;
                    }
                    else
                    {
                        // Links the new node between node and n. With 10→30, inserting 20 stops at
                        // n=30, giving 10→20→30.
                        node.next = u;
                        u.next = n;
                    }
                    return head;
                }
                node = n;
            }
            // The new rfid is larger than every rfid in the list, so the node is added at the
            // tail. With 10→30, inserting 40 gives 10→30→40.
            node.next = u;
            return head;
        }

        [ThrowsAttribute(new string[] {"java.lang.ClassNotFoundException"}), MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] { 
            160, 134, 103
        })]
        public static User load(Device _device)
        {
            // The device decides where its users file lives. Loading happens on each call, with no
            // caching.
            string filename = _device.getUsersFilename();
            return load(filename);
        }

        [LineNumberTable(new byte[] {
            160, 167, 130, 101, 105, 7, 201
        })]
        public virtual JSONObject getUserByRfid(int _rfid)
        {
            // Linear scan from this node that returns the first match. Because of the ordering, a
            // caller could stop early, but this loop does not.
            for (User user = this; user != null; user = user.next)
            {
                if (user.rfid == _rfid)
                {
                    return user.json;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] {
            161, 26, 113, 166, 138, 148, 134
        }), ThrowsAttribute(new string[] {"java.io.IOException"})]
        private static string getHTTPResponse(Device dev, HttpURLConnection con)
        {
            BufferedReader reader = new BufferedReader(new InputStreamReader(con.getInputStream()));
            StringBuffer response = new StringBuffer();
            string inputLine;
            // readLine removes the line endings and one "\n" is added after each line, so the text
            // always ends with "\n" if it is not empty.
            while ((inputLine = reader.readLine()) != null)
            {
                response.append(inputLine).append("\n");
            }
            reader.close();
            return response.toString();
        }

        [MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] {
            161, 43, 102, 198, 127, 2, 134, 118, 127, 5, 127, 5, 255, 13, 71, 226, 
            59, 129, 109, 108, 162
        })]
        public static string getOnlineUrl(Device dev)
        {
            string protocol = "http://";
            try
            {
                if (String.instancehelper_equals(Object.instancehelper_toString(dev.config.@get("WEBPORT")), "443"))
                {
                    protocol = "https://";
                }
                // The port is always written into the URL, even when it is the scheme's default.
                return new StringBuilder().append(protocol).append(Object.instancehelper_toString(dev.config.@get("WEBHOST"))).append(":").append(Object.instancehelper_toString(dev.config.@get("WEBPORT"))).append("/").append(Object.instancehelper_toString(dev.config.@get("ONLINE"))).ToString();
            }
            catch (global::System.Exception exception)
            {
                // Exceptions that map to java.lang.Exception are logged and turn into a null URL.
                // Any other exception is rethrown.
                Exception ex = ByteCodeHelper.MapException<Exception>(exception, ByteCodeHelper.MapFlags.None);
                if (ex == null)
                {
                    throw;
                }
                dev.verboseERROR(ex.getMessage());
                dev.verboseERROR("Falha ao tentar montar URL ONLINE.");
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining), ThrowsAttribute(new string[] {"java.io.IOException"}), LineNumberTable(new byte[] {
            160, 250, 103, 140, 107, 176, 103, 108, 103, 102, 134, 159, 12, 103, 136, 127, 
            28, 102, 162, 137, 134
        })]
        public static string httpOnline(Device dev, string url, string post)
        {
            URL address = new URL(url);
            HttpURLConnection connection = (HttpURLConnection) address.openConnection();
            // setDoOutput must be set before getOutputStream, which is what allows the request
            // body to be written.
            connection.setRequestMethod("POST");
            connection.setRequestProperty("User-Agent", "zaldeRa SIIN");
            connection.setDoOutput(true);
            DataOutputStream stream = new DataOutputStream(connection.getOutputStream());
            // writeBytes keeps only the low eight bits of each char, so the body is expected to be
            // plain ASCII. The callers URL-encode only datahora.
            stream.writeBytes(post);
            stream.flush();
            stream.close();
            dev.verboseDEBUG(new StringBuilder().append("ONLINE '").append(post).append("'.").ToString());
            // getResponseCode sends the request and waits for the reply. Any status other than
            // 200, redirects included, is logged and returns null.
            int code = connection.getResponseCode();
            if (code != 200)
            {
                dev.verboseERROR(new StringBuilder().append("Falha ao tentar acessar: ").append(url).append(" (").append(code).append(")").ToString());
                connection.disconnect();
                return null;
            }
            string response = getHTTPResponse(dev, connection);
            connection.disconnect();
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] {
            159, 170, 232, 55, 103, 103, 103, 103, 107, 231, 69
        })]
        public User()
        {
            // Empty node used only by main to get the class name for the usage message. It has no
            // JSON and rfid 0.
            this.next = null;
            this.json = null;
            this.rfid = 0;
            this.id = 0;
            this.nro = "";
            this.dtupdate = null;
        }

        [LineNumberTable(new byte[] {
            160, 140, 130, 99, 162, 103, 136, 140, 109, 130, 99, 137, 170
        }), MethodImpl(MethodImplOptions.NoInlining)]
        public static User getUserList(JSONArray jsona)
        {
            // An empty array, or one where no object has an rfid key, also returns null.
            User head = null;
            if (jsona == null)
            {
                return null;
            }
            Iterator iterator = jsona.iterator();
            while (iterator.hasNext())
            {
                JSONObject obj = (JSONObject) iterator.next();
                // Objects with no rfid key are skipped.
                if (!obj.containsKey("rfid"))
                {
                    continue;
                }
                if (head == null)
                {
                    // The first object becomes the head directly without going through insert's
                    // check. Its rfid can therefore be 0 if the value failed to parse.
                    head = new User(obj);
                }
                else
                {
                    // insert may return a different head, so head is always replaced by the
                    // result.
                    head = head.insert(obj);
                }
            }
            return head;
        }

        [LineNumberTable(new byte[] {
            97, 162, 180
        })]
        public virtual int size()
        {
            // Counts from this node to the tail. On the head this is the length of the list.
            int n = 0;
            for (User aux = this; aux != null; aux = aux.next)
            {
                n++;
            }
            return n;
        }

        [LineNumberTable(new byte[] {
            69, 130, 98, 105, 130, 137, 103, 162, 140, 105, 130, 108, 226, 58, 235, 73
        })]
        public virtual User remove(int _rfid)
        {
            // Returns the head after the removal. The caller must keep it, since removing the head
            // returns the second node, or null for a list of one node.
            User node = this;
            // In an ascending list a head larger than the rfid means the rfid is not present, so
            // nothing is searched.
            if (node.rfid > _rfid)
            {
                return this;
            }
            if (node.rfid == _rfid)
            {
                return node.next;
            }
            User head = node;
            for (User n = node.next; n != null; n = n.next)
            {
                if (n.rfid == _rfid)
                {
                    // Unlinks only the first node with this rfid. If the rfid is not found, the
                    // list is left as it was.
                    node.next = n.next;
                    break;
                }
                node = n;
            }
            return head;
        }

        [MethodImpl(MethodImplOptions.NoInlining), ThrowsAttribute(new string[] {"java.io.IOException"}), LineNumberTable(new byte[] {
            160, 66, 103, 103
        })]
        public virtual void save(Device _device)
        {
            string filename = _device.getUsersFilename();
            this.save(filename);
        }

        [LineNumberTable(new byte[] {
            160, 74, 134, 101, 45, 169
        }), MethodImpl(MethodImplOptions.NoInlining)]
        public virtual JSONArray getJSON()
        {
            // One entry per node in list order, so the array is sorted by rfid. A node built
            // without JSON adds a null entry.
            JSONArray jsona = new JSONArray();
            for (User aux = this; aux != null; aux = aux.next)
            {
                jsona.add(aux.json);
            }
            return jsona;
        }

        [MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] {
            160, 178, 130, 101, 110, 7, 201
        })]
        public virtual JSONObject getUserByNro(string _nro)
        {
            for (User aux = this; aux != null; aux = aux.next)
            {
                // Compares nro as a string. A node whose JSON had no nro keeps the default "" and
                // matches only "".
                if (String.instancehelper_equals(aux.nro, _nro))
                {
                    return aux.json;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining), LineNumberTable(new byte[] {
            160, 191, 98, 194, 103, 99, 132, 252, 69, 226, 61, 130, 174
        })]
        public static JSONObject getUserByRfid(Device _device, int _rfid)
        {
            JSONObject json = null;
            try
            {
                // Reads the users file again for each lookup. A missing or unreadable file gives
                // null.
                User users = User.load(_device);
                if (users == null)
                {
                    return null;
                }
                json = users.getUserByRfid(_rfid);
            }
            catch (ClassNotFoundException e)
            {
                // A ClassNotFoundException is logged as a warning and returns null. IOException
                // from loading is handled inside load.
                _device.verboseWARN(e.getMessage());
            }
            return json;
        }

        [LineNumberTable(new byte[] {
            160, 212, 98, 194, 249, 70, 226, 60, 129, 109, 162, 136, 104, 106, 130, 136, 
            127, 5, 131, 136, 127, 5, 227, 50, 236, 82
        }), MethodImpl(MethodImplOptions.NoInlining)]
        public static JSONObject getUserByKey(Device _device, string _key, object _value)
        {
            User users;
            try
            {
                // Like getUserByRfid, loads the whole file on each call.
                users = User.load(_device);
            }
            catch (ClassNotFoundException e)
            {
                _device.verboseWARN(e.getMessage());
                return null;
            }
            for (User aux = users; aux != null; aux = aux.next)
            {
                JSONObject json = aux.json;
                if (json.containsKey(_key))
                {
                    // Values match only when they have the same type: a String against a String,
                    // or a Long against a Long. Any other argument type, an Integer for example,
                    // never matches. So 5L finds {"k":5} in the file only if that number was
                    // stored as a Long.
                    if (_value is string)
                    {
                        if (((json.get(_key) is string) && Object.instancehelper_equals(_value, json.get(_key))))
                        {
                            return json;
                        }
                    }
                    else if (((_value is Long) && (json.get(_key) is Long)) && Object.instancehelper_equals(_value, json.get(_key)))
                    {
                        return json;
                    }
                }
            }
            return null;
        }

        [LineNumberTable(new byte[] {
            161, 68, 107, 102, 102, 102, 99, 199, 103, 143, 110, 147, 110, 146, 110, 146, 
            110, 147, 100, 144, 147, 159, 68, 104, 255, 29, 81, 226, 49, 130, 127, 12, 
            110, 130, 130, 110, 130, 130, 110, 162
        }), MethodImpl(MethodImplOptions.NoInlining)]
        public static string getUserOnline(Device dev, string json)
        {
            SimpleDateFormat dateFormat = new SimpleDateFormat("yyyy-MM-dd HH:mm:ss");
            Date dateobj = new Date();
            // Defaults for keys missing from the request: direction "I", channel "0", card "0",
            // and the current time for datahora.
            string sentido = "I";
            string canal = "0";
            string datahora = null;
            string cartao = "0";
            try
            {
                JSONParser parser = new JSONParser();
                JSONObject userJSON = (JSONObject) parser.parse(json);
                if (userJSON.containsKey("cartao"))
                {
                    cartao = Object.instancehelper_toString(userJSON.get("cartao"));
                }
                if (userJSON.containsKey("sentido"))
                {
                    // sentido and datahora are cast to string, while cartao and canal accept any
                    // value through its text form.
                    sentido = (string) userJSON.get("sentido");
                }
                if (userJSON.containsKey("canal"))
                {
                    canal = Object.instancehelper_toString(userJSON.get("canal"));
                }
                if (userJSON.containsKey("datahora"))
                {
                    datahora = (string) userJSON.get("datahora");
                }
                if (datahora != null)
                {
                    // Only datahora is URL-encoded, because its space and colons would break the
                    // form body: "yyyy-MM-dd HH:mm:ss" becomes "yyyy-MM-dd+HH%3Amm%3Ass". The
                    // other values go in as they are.
                    datahora = URLEncoder.encode(datahora, "UTF-8");
                }
                else
                {
                    datahora = URLEncoder.encode(dateFormat.format(dateobj), "UTF-8");
                }
                // The reader number comes from the device, not from the request.
                string post = new StringBuilder().append("sentido=").append(sentido).append("&nro_leitor=").append(dev.getNro()).append("&cartao=").append(cartao).append("&canal=").append(canal).append("&datahora=").append(datahora).ToString();
                string url = getOnlineUrl(dev);
                return httpOnline(dev, url, post);
            }
            catch (org.json.simple.parser.ParseException e)
            {
                // On bad JSON the raw request is logged between markers, so empty or whitespace
                // input stays visible. The method then returns null.
                dev.verboseERROR(new StringBuilder().append("req: -->").append(json).append("<--").ToString());
                dev.verboseERROR(e.getMessage());
            }
            catch (UnsupportedEncodingException e)
            {
                dev.verboseERROR(e.getMessage());
            }
            catch (IOException e)
            {
                dev.verboseERROR(e.getMessage());
            }
            return null;
        }

        [LineNumberTable(new byte[] {
            161, 124, 248, 69, 103, 143, 110, 146, 110, 146, 110, 146, 110, 146, 159, 45, 
            104, 255, 15, 76, 226, 54, 130, 127, 12, 110, 130, 130, 110, 162
        }), MethodImpl(MethodImplOptions.NoInlining)]
        public static string turnConfirmation(Device dev, string json)
        {
            // Every field defaults to "I" or "0" when the key is missing from the request.
            string sentido = "I";
            string cod_cartao = "0";
            string cod_pessoa = "0";
            string cod_acesso = "0";
            try
            {
                JSONParser parser = new JSONParser();
                JSONObject userJSON = (JSONObject) parser.parse(json);
                if (userJSON.containsKey("sentido"))
                {
                    sentido = (string) userJSON.get("sentido");
                }
                if (userJSON.containsKey("cod_cartao"))
                {
                    cod_cartao = Object.instancehelper_toString(userJSON.get("cod_cartao"));
                }
                if (userJSON.containsKey("cod_pessoa"))
                {
                    // cod_pessoa and cod_acesso must be strings in the JSON, while cod_cartao
                    // accepts any value through its text form.
                    cod_pessoa = (string) userJSON.get("cod_pessoa");
                }
                if (userJSON.containsKey("cod_acesso"))
                {
                    cod_acesso = (string) userJSON.get("cod_acesso");
                }
                // cod_acesso is sent under the form name access_code. None of the values are
                // URL-encoded.
                string post = new StringBuilder().append("sentido=").append(sentido).append("&cod_cartao=").append(cod_cartao).append("&cod_pessoa=").append(cod_pessoa).append("&access_code=").append(cod_acesso).ToString();
                string url = getOnlineUrl(dev);
                return httpOnline(dev, url, post);
            }
            catch (org.json.simple.parser.ParseException e)
            {
                dev.verboseERROR(new StringBuilder().append("req: -->").append(json).append("<--").ToString());
                dev.verboseERROR(e.getMessage());
            }
            catch (IOException e)
            {
                dev.verboseERROR(e.getMessage());
            }
            return null;
        }

        [ThrowsAttribute(new string[] {"java.io.IOException", "org.json.simple.parser.ParseException", "java.lang.ClassNotFoundException"}), LineNumberTable(new byte[] {
            161, 171, 133, 127, 29, 166, 143, 102, 105, 109, 102, 103, 107, 162, 169, 135, 
            115, 130, 255, 38, 59, 235, 72, 127, 10
        }), MethodImpl(MethodImplOptions.NoInlining), Modifiers(Modifiers.Public | Modifiers.Static | Modifiers.Final)]
        public static void main(string[] argv)
        {
            // With no argument, the usage text is printed and the process exits with status 1.
            if (argv.Length < 1)
            {
                System.err.println(new StringBuilder().append("Uso:\n\tshell$ java -classpath .:json-simple-1.1.jar ").append(Object.instancehelper_getClass(new User()).getName()).append(" <FILE>\n").ToString());
                System.exit(1);
            }
            User users;
            // A .json file is turned into a list and, when it holds any holder, also written to
            // users.ser in the current directory. Any other file is read as a previously saved
            // list; one that cannot be read gives no holders.
            if (String.instancehelper_endsWith(argv[0], ".json"))
            {
                JSONParser parser = new JSONParser();
                FileReader fr = new FileReader(argv[0]);
                // The top-level JSON value must be an array of holder objects.
                JSONArray jsona = (JSONArray) parser.parse(fr);
                fr.close();
                users = User.getUserList(jsona);
                if (users != null)
                {
                    users.save("users.ser");
                }
            }
            else
            {
                users = User.load(argv[0]);
            }
            for (User aux = users; aux != null; aux = aux.next)
            {
                // Only holders whose JSON has a name key are printed, as "rfid - name". The count
                // below still includes every node.
                if (aux.json.containsKey("name"))
                {
                    System.@out.println(new StringBuilder().append(aux.rfid).append(" - ").append(Object.instancehelper_toString(aux.json.get("name"))).ToString());
                }
            }
            // A null list, from an empty array or an unreadable file, is counted as 0.
            System.@out.println(new StringBuilder().append("Qty: ").append((users == null) ? 0 : users.size()).ToString());
        }
    }
}
