/**
 * Marks a type that names a message sent through SendMessageUtils to Handle<T> receivers.
 */
public interface IMessage {

}

/**
 * Marks a type that names a message carrying a Param, received through Handle<T, Param>.
 */
public interface IMessage<Param> {

}
